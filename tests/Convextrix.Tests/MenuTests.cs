/*
 * Drives the main menu through a GameHarness with key presses and checks its highlighted carousel
 * entry, its goal angle and the page held in currentDisplay, which X, Y and B switch between. The
 * second test opens the trial page, then swaps the menu's input for a PadWithA whose A button is
 * held for one Step and released on the next. It checks that trial mode is still on and the page
 * has not changed, and that B, Left and A then start a ConvexGame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using GarsaNor;
using Xunit;

namespace Convextrix.Tests
{
    public class MenuTests
    {
        /// <summary>A game pad whose A button is down while a test says so.</summary>
        class PadWithA : MEInput
        {
            public bool down;

            public PadWithA(Game game) : base(game, MEInputType.GamePad) { }

            /// <summary>
            /// Keeps the last frame's state in preGamePadState before building the new one, so each
            /// Step leaves a previous and a current state to compare. A is the only button that can
            /// be down, and both sticks and triggers stay at zero.
            /// </summary>
            public override void UpdateGamePad(GameTime gameTime)
            {
                preGamePadState = curGamePadState;
                curGamePadState = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, down ? Buttons.A : 0);
            }
        }

        /// <summary>
        /// Reads the menu's currentDisplay through GameHarness.Private; the tests compare it with
        /// "none", "instructions", "credits" and "show trial".
        /// </summary>
        static string Display(GameHarness game)
        {
            return GameHarness.Private<string>(game.convexMenu, "currentDisplay");
        }

        [Fact]
        public void MenuTurnsTheCarouselAndShowsItsPages()
        {
            using (GameHarness game = new GameHarness())
            {
                Assert.Equal(MEInputType.GamePad, game.convexMenu.input.Type);
                // Enter leaves the title, and Left from entry 0 wraps round to the last entry, 9.
                game.Press(Keys.Enter, Keys.Left);
                Assert.Equal(9, game.convexMenu.currentHighlight);
                Assert.Equal(36, game.convexMenu.goalAngle);
                game.Press(Keys.Right, Keys.Right);
                Assert.Equal(1, game.convexMenu.currentHighlight);
                //Held, the key repeats every third frame from the fifteenth
                game.Hold(Keys.Right, 20);
                Assert.Equal(4, game.convexMenu.currentHighlight);

                game.Press(Keys.X);
                Assert.Equal("instructions", Display(game));
                game.Press(Keys.Right, Keys.B);
                Assert.Equal("none", Display(game));
                // The Right pressed while the instructions page was up left the highlight where it
                // was.
                Assert.Equal(4, game.convexMenu.currentHighlight);
                game.Press(Keys.Y);
                Assert.Equal("credits", Display(game));
                game.Press(Keys.B);
                Assert.Equal("none", Display(game));
            }
        }

        [Fact]
        public void TrialShowsItsPageAndTheMarketplaceRefuses()
        {
            using (GameHarness game = new GameHarness())
            {
                // Right then A on entry 1 opens the trial page instead of a zone, because
                // Guide.IsTrialMode is on here.
                game.Press(Keys.Enter, Keys.Right, Keys.A);
                Assert.Equal("show trial", Display(game));
                Assert.Null(game.Find<ConvexGame>());

                // Feeds A through a game pad for one press and release, since the key presses
                // above drive the keyboard.
                PadWithA pad = new PadWithA(game);
                game.convexMenu.input = pad;
                pad.down = true;
                game.Step();
                pad.down = false;
                game.Step();
                Assert.True(Guide.IsTrialMode);
                Assert.Equal("show trial", Display(game));

                // B closes the trial page, and Left back to entry 0 followed by A starts a zone.
                game.Press(Keys.B, Keys.Left, Keys.A);
                Assert.NotNull(game.Find<ConvexGame>());
            }
        }
    }
}
