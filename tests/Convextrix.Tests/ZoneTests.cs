/*
 * Checks zone contents and zone side effects. A zone's board begins with its BoardLayouts pattern,
 * whose blockers stop a falling piece. Each zone plays its own song, and the menu's song returns
 * when the zone is left. The camera's view matrix turns between frames.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Convextrix.Tests
{
    public class ZoneTests
    {
        [Fact]
        public void ZoneBlockersStandWhereItsLayoutPutsThemAndStopAFallingPiece()
        {
            using (GameHarness game = new GameHarness())
            {
                // Without trial mode, Right then A starts zone 1 rather than opening the trial
                // page.
                Guide.SimulateTrialMode = false;
                game.Press(Keys.Enter, Keys.Right, Keys.A);
                ConvexGame zone = game.Find<ConvexGame>();
                // The layout is indexed [row][col], while GetSlot takes column then row.
                int[][] layout = BoardLayouts.layout[1];
                for (int row = 0; row < layout.Length; row++)
                    for (int col = 0; col < layout[row].Length; col++)
                        Assert.Equal(layout[row][col], zone.GetSlot(col, row));

                //The countdown, then the piece (columns 0 to 2) falls onto the blocker in column 0
                game.Steps(60, 0.1f);
                // Presses Down at most 20 times, until column 0, row 6 is filled.
                for (int i = 0; i < 20 && zone.GetSlot(0, 6) == 0; i++)
                    game.Press(Keys.Down);
                Assert.True(zone.GetSlot(0, 6) > 1);
                //Its other two blocks fall on to the blockers further down
                Assert.True(zone.GetSlot(1, 9) > 1);
                Assert.True(zone.GetSlot(2, 10) > 1);
                // The blocker below it keeps the value 1, while piece blocks are above 1.
                Assert.Equal(1, zone.GetSlot(0, 7));
            }
        }

        [Fact]
        public void EachZonePlaysItsSongAndTheMenuItsOwn()
        {
            using (GameHarness game = new GameHarness())
            {
                game.StartZone(2);
                Assert.Equal("Song2", MediaPlayer.Queue.ActiveSong.Name);

                // Enter pauses, Down, Down and A open the main-menu box, and Left then A leave for
                // the menu.
                game.Press(Keys.Enter, Keys.Down, Keys.Down, Keys.A, Keys.Left, Keys.A);
                Assert.Contains(game.convexMenu, game.Components);
                Assert.Equal("MainMenu", MediaPlayer.Queue.ActiveSong.Name);
            }
        }

        [Fact]
        public void BackgroundTurnsTheViewBetweenFrames()
        {
            using (GameHarness game = new GameHarness())
            {
                game.Step();
                Matrix view = game.cameraViewMatrix;
                // An all-zero Matrix is what default construction gives, so any set projection
                // differs from it.
                Assert.NotEqual(new Matrix(), game.cameraProjectMatrix);
                game.Step();
                Assert.NotEqual(view, game.cameraViewMatrix);
            }
        }
    }
}
