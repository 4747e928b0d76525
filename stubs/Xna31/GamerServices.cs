// Stand-in for XNA's GamerServices (Xbox sign-in and marketplace), services that are not
// rebuilt here. The local player on PlayerIndex.One is the one signed-in gamer; there is no
// overlay and no store, so the game stays in trial: only a test's own call to
// Guide.SimulateTrialMode may turn the trial off.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message)
            : base(message)
        {
        }
    }

    public static class Guide
    {
        private static bool simulateTrialMode = true;

        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        public static bool IsTrialMode
        {
            get { return simulateTrialMode; }
        }

        // No overlay is ever shown.
        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new GamerPrivilegeException("There is no marketplace: the game stays in trial.");
        }

        // The local player is always signed in: there is nothing to show.
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }

    public class Gamer
    {
        private static readonly List<SignedInGamer> signedInGamers =
            new List<SignedInGamer> { new SignedInGamer(PlayerIndex.One) };

        public static IList<SignedInGamer> SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        private PlayerIndex playerIndex;

        public SignedInGamer(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
