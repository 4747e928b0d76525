/*
 * Checks the yes-or-no QuestionBox in three places: the quit box the menu opens on Escape, the
 * main-menu box from the pause menu, and the pause menu's quit box. In each, B or A on the first
 * choice closes the box and leaves the game as it was, and only the other choice acts, through
 * ExitAsked or by returning to the menu.
 */
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Convextrix.Tests
{
    public class QuestionBoxTests
    {
        [Fact]
        public void MenuQuitBoxAnswersNoWithBAndYesExits()
        {
            using (GameHarness game = new GameHarness())
            {
                game.Press(Keys.Enter, Keys.Escape);
                QuestionBox box = game.Find<QuestionBox>();
                Assert.NotNull(box);

                // After B the box is gone, and Right moves the menu highlight again, so input is
                // back with the menu.
                game.Press(Keys.B);
                Assert.DoesNotContain(box, game.Components);
                game.Press(Keys.Right);
                Assert.Equal(1, game.convexMenu.currentHighlight);

                //A answers the highlighted choice, N O at first
                game.Press(Keys.Escape, Keys.A);
                Assert.Null(game.Find<QuestionBox>());
                Assert.False(game.ExitAsked);
                // Right moves the box to its other choice, and A there asks the game to exit.
                game.Press(Keys.Escape, Keys.Right, Keys.A);
                Assert.True(game.ExitAsked);
            }
        }

        [Fact]
        public void PauseMainMenuBoxLeavesTheZone()
        {
            using (GameHarness game = new GameHarness())
            {
                game.Press(Keys.Enter, Keys.A);
                ConvexGame zone = game.Find<ConvexGame>();
                // Enter starts the countdown's pause menu, and the two Downs reach the entry that
                // opens a MainMenuBox.
                game.Press(Keys.Enter, Keys.Down, Keys.Down, Keys.A);
                QuestionBox box = game.Find<MainMenuBox>();
                Assert.NotNull(box);

                game.Press(Keys.A);
                Assert.DoesNotContain(box, game.Components);
                Assert.Contains(zone, game.Components);

                // A reopens the box, Left moves to the other choice, and A there removes the zone
                // with its pop-ups and returns to the menu.
                game.Press(Keys.A, Keys.Left, Keys.A);
                Assert.DoesNotContain(zone, game.Components);
                Assert.Contains(game.convexMenu, game.Components);
                Assert.Null(game.Find<QuestionBox>());
                Assert.Null(game.Find<PopUpMessage>());
            }
        }

        [Fact]
        public void PauseQuitBoxExitsOnYesOnly()
        {
            using (GameHarness game = new GameHarness())
            {
                // Enter then A starts zone 0, Enter pauses it, and Up then A opens the quit box.
                game.Press(Keys.Enter, Keys.A, Keys.Enter, Keys.Up, Keys.A);
                Assert.NotNull(game.Find<QuestionBox>());
                game.Press(Keys.B);
                Assert.Null(game.Find<QuestionBox>());
                Assert.False(game.ExitAsked);

                // A reopens the box, and only after Right does A ask to exit.
                game.Press(Keys.A, Keys.Right, Keys.A);
                Assert.True(game.ExitAsked);
            }
        }
    }
}
