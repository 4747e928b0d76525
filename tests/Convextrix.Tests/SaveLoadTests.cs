/*
 * Checks that level records go through the XML save file across two GameHarness runs, and that a
 * truncated file loads no data yet still completes the load. The first run writes a record and
 * returns to the menu; the second starts with level 3 at 0 and reads the record back only after
 * Enter. The corrupt-file test wraps saveLoad.loadComplete to see the load finish and then hands
 * on to the menu's own handler.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarsaNor;
using Xunit;

namespace Convextrix.Tests
{
    public class SaveLoadTests
    {
        [Fact]
        public void ScoreSavedOnReturnToMenuComesBackOnTheNextStart()
        {
            using (GameHarness game = new GameHarness())
            {
                // Enter and one more Step are enough for the save file to exist.
                game.Press(Keys.Enter);
                game.Step();
                Assert.True(File.Exists(GameHarness.SaveFile));

                // A record set straight into levels[3] is written by ReturnToMainMenu and the Step
                // after it.
                game.StartGame(0);
                game.convexMenu.levels[3] = new ConvexLevelData(4321, "C");
                game.ReturnToMainMenu();
                game.Step();
            }
            using (GameHarness game = new GameHarness(true))
            {
                // The second harness, built with true, still shows 0 for level 3 until Enter
                // triggers the load.
                Assert.Equal(0, game.convexMenu.levels[3].score);
                game.Press(Keys.Enter);
                Assert.Equal(4321, game.convexMenu.levels[3].score);
                Assert.Equal("C", game.convexMenu.levels[3].grade);
                Assert.Equal("F", game.convexMenu.levels[0].grade);
            }
        }

        [Fact]
        public void CorruptFileLoadsNoDataAndStillCompletes()
        {
            using (GameHarness game = new GameHarness())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(GameHarness.SaveFile));
                // Leaves the XML cut off after the opening tags, so it cannot be read.
                File.WriteAllText(GameHarness.SaveFile, "<ConvexGameData><Levels>");
                bool completed = false;
                MESaveLoadEvent menuLoad = game.saveLoad.loadComplete;
                game.saveLoad.loadComplete = delegate(object sender)
                {
                    completed = true;
                    Assert.Null(((MESaveLoad)sender).Data);
                    // Forwards to the menu's own handler so that its load path still runs after
                    // the check.
                    menuLoad(sender);
                };

                game.Press(Keys.Enter);
                game.Step();
                Assert.True(completed);
                //The menu asked for a new, empty file and kept its own scores
                Assert.Equal(0, new FileInfo(GameHarness.SaveFile).Length);
                Assert.Equal("F", game.convexMenu.levels[0].grade);
            }
        }
    }
}
