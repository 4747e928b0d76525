/*
 * Plays zones of a ConvexGame frame by frame through GameHarness and checks the countdown, the
 * falling Dropper's moves, swaps and turns, breaks and combos, the rising break requirement and a
 * lost game. Private state such as the Dropper, score, brokenProgress and the pause fields is read
 * by name through GameHarness.Private. Blocks are put on the board directly with PlaceBlocks, and
 * each check follows a set number of Steps, so the timings asserted here are part of what the
 * tests pin down. ResultScreen is also driven on its own to check how it counts the score up and
 * grades it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Convextrix.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Reads the zone's private dropper, the piece the player steers.
        /// </summary>
        static Dropper PieceOf(ConvexGame zone)
        {
            return GameHarness.Private<Dropper>(zone, "dropper");
        }

        /// <summary>
        /// Overwrites the first entries of CurrentSet in place, so a test can know the piece's
        /// colours.
        /// </summary>
        static void SetPiece(Dropper piece, params int[] blocks)
        {
            blocks.CopyTo(piece.CurrentSet, 0);
        }

        [Fact]
        public void CountdownThenThePieceStartsFalling()
        {
            using (GameHarness game = new GameHarness())
            {
                ConvexGame zone = game.StartZone(0);
                List<string> shown = new List<string>();
                // Samples the pop-ups before each of 32 steps of 0.1 s and records each message
                // once, in the order it first appears. Row -1 means the piece has not entered the
                // board yet.
                for (int i = 0; i < 32; i++)
                {
                    foreach (PopUpMessage p in game.Components.OfType<PopUpMessage>())
                        if (!shown.Contains(p.Message))
                            shown.Add(p.Message);
                    Assert.Equal(-1, PieceOf(zone).ColRow.Y);
                    game.Step(0.1f);
                }
                Assert.Equal(new[] { "3", "2", "1", "E N G A G E" }, shown);
                // After 21 further steps of 0.1 s the first drop has put the piece on row 0.
                game.Steps(21, 0.1f);
                Assert.Equal(0, PieceOf(zone).ColRow.Y);
            }
        }

        [Fact]
        public void PieceMovesSwapsTurnsDropsAndHurries()
        {
            using (GameHarness game = new GameHarness())
            {
                ConvexGame zone = game.StartZone(0);
                // 31 steps of 0.1 s pass the countdown but come before the first drop, so the
                // piece still stands on row -1 while it is moved.
                game.Steps(31, 0.1f);
                Dropper piece = PieceOf(zone);

                //Walls
                game.Press(Keys.Left);
                Assert.Equal(new Vector2(1, -1), piece.ColRow);
                // Eight Rights go further than the board allows, so X stops at Columns - 2; five
                // Lefts stop at 1. A three-wide piece therefore keeps X one column in from each
                // wall.
                game.Press(Enumerable.Repeat(Keys.Right, 8).ToArray());
                Assert.Equal(zone.Columns - 2, piece.ColRow.X);
                game.Press(Enumerable.Repeat(Keys.Left, 5).ToArray());
                Assert.Equal(1, piece.ColRow.X);

                //Swaps
                SetPiece(piece, 2, 3, 4);
                game.Press(Keys.D);
                // D turns the set right, 2,3,4 to 4,2,3; two As turn it left twice, 4,2,3 to 2,3,4
                // to 3,4,2.
                Assert.Equal(new[] { 4, 2, 3 }, piece.CurrentSet);
                game.Press(Keys.A, Keys.A);
                Assert.Equal(new[] { 3, 4, 2 }, piece.CurrentSet);

                //Turns, and the refusal at the wall
                game.Press(Keys.S, Keys.Left);
                Assert.Equal(0, piece.ColRow.X);
                game.Press(Keys.W);
                // At column 0 the W turn is refused: horizontal stays at 2 and flash is set above
                // 0.5. One column to the right, the same W succeeds and horizontal becomes 3.
                Assert.Equal(2, GameHarness.Private<int>(piece, "horizontal"));
                Assert.True(GameHarness.Private<float>(piece, "flash") > 0.5f);
                game.Press(Keys.Right, Keys.W);
                Assert.Equal(3, GameHarness.Private<int>(piece, "horizontal"));

                //Down drops a row, Up hurries it to the floor
                game.Press(Keys.Down);
                Assert.Equal(new Vector2(1, 0), piece.ColRow);
                SetPiece(piece, 2, 3, 4);
                // Up cuts dropTimer to 0.01 s, so 20 default Steps bring the piece down to row 11,
                // where it lands on columns 0 to 2. A new piece then appears at (1,-1).
                game.Press(Keys.Up);
                Assert.Equal(0.01f, piece.dropTimer.Length);
                game.Steps(20);
                Assert.Equal(new[] { 2, 3, 4 }, Enumerable.Range(0, 3).Select(c => zone.GetSlot(c, 11)));
                Assert.Equal(new Vector2(1, -1), piece.ColRow);

                //Blocks stop it too
                game.Press(Enumerable.Repeat(Keys.Right, 3).ToArray());
                game.Press(Enumerable.Repeat(Keys.Down, 12).ToArray());
                Assert.Equal(new Vector2(4, 11), piece.ColRow);
                // A move to X 3 would put its left block on column 2 of row 11, where the 4
                // landed, so X stays 4.
                game.Press(Keys.Left);
                Assert.Equal(4, piece.ColRow.X);
            }
        }

        [Fact]
        public void BreaksScoreAndChainIntoCombos()
        {
            using (GameHarness game = new GameHarness())
            {
                ConvexGame zone = game.StartZone(0);
                zone.PlaceBlocks(new[] { 3, 3, 4 }, 11, 2, 1);
                zone.PlaceBlocks(new[] { 5, 6, 2 }, 10, 1, 2);
                //The three 2s break; the 3 above them falls among the other 3s and breaks in turn
                zone.PlaceBlocks(new[] { 3, 2, 2 }, 11, 0, 2);
                Assert.Equal(2, zone.GetSlot(0, 11));
                game.Steps(10);
                Assert.Equal(2, zone.GetSlot(0, 11));
                game.Steps(6);
                Assert.Equal(3, zone.GetSlot(0, 11));
                // Three broken blocks at 20 each plus 1 give 61.
                Assert.Equal(3 * 20 + 1, GameHarness.Private<long>(zone, "score"));
                game.Steps(16);
                Assert.Equal(0, zone.GetSlot(0, 11));
                // After the chained break, row 11 keeps only the 6 and the 4, and the 5 stands on
                // row 10. The score adds 3 * 20 plus a further 20 for the chain, 141 in all, and
                // brokenProgress holds all six broken blocks.
                Assert.Equal(new[] { 0, 6, 0, 4 }, Enumerable.Range(0, 4).Select(c => zone.GetSlot(c, 11)));
                Assert.Equal(5, zone.GetSlot(1, 10));
                Assert.Equal(61 + 3 * 20 + 20, GameHarness.Private<long>(zone, "score"));
                Assert.Equal(6, GameHarness.Private<List<int>>(zone, "brokenProgress").Count);
            }
        }

        [Fact]
        public void FullProgressBarRaisesTheBreakRequirement()
        {
            using (GameHarness game = new GameHarness())
            {
                ConvexGame zone = game.StartZone(0);
                // Breaks three 2s 21 times, 63 blocks, giving each break 20 Steps to finish before
                // the next set goes in.
                for (int i = 0; i < 21; i++)
                {
                    zone.PlaceBlocks(new[] { 2, 2, 2 }, 11, 1, 1);
                    game.Steps(20);
                }
                Assert.Equal(4, zone.breakRequirement);
                Assert.Contains(game.Components.OfType<PopUpMessage>(), p => p.Message == "V I C I S S I T U D E");
                // Only 2 entries remain in brokenProgress after the requirement rose, not the 63
                // blocks broken.
                Assert.Equal(2, GameHarness.Private<List<int>>(zone, "brokenProgress").Count);

                // Three matching blocks no longer break now that four are needed.
                zone.PlaceBlocks(new[] { 3, 3, 3 }, 11, 1, 1);
                game.Steps(20);
                Assert.Equal(3, zone.GetSlot(1, 11));
            }
        }

        /// <summary>
        /// Copies a strip 14 pixels wide and 450 tall from (100,150) in the back buffer, 6300
        /// colours in rows, for checking the results frame's left side.
        /// </summary>
        static Color[] LeftSideOfTheResultsFrame(GameHarness game)
        {
            Color[] side = new Color[14 * 450];
            game.GraphicsDevice.GetBackBufferData(new Rectangle(100, 150, 14, 450), side, 0, side.Length);
            return side;
        }

        [Fact]
        public void LosingShowsTheResultsThenTheNewRecordInTheMenu()
        {
            using (GameHarness game = new GameHarness())
            {
                ConvexGame zone = game.StartZone(0);
                // Breaking one set first gives the zone a score of 61 to record.
                zone.PlaceBlocks(new[] { 2, 2, 2 }, 11, 1, 1);
                game.Steps(20);
                //The stack reaches the top row, where the last three find no room
                for (int row = 0; row < zone.Rows; row++)
                    zone.PlaceBlocks(row % 2 == 0 ? new[] { 2, 3, 4 } : new[] { 5, 6, 2 }, row, 1, 1);
                ResultScreen results = GameHarness.Private<ResultScreen>(zone, "resultScreen");
                Assert.NotNull(results);

                //The results fade in: not yet white on their first frame
                game.Step(0.1f);
                // On the first 0.1 s frame part of the strip is not yet white; after 30 more the
                // whole strip is white and the results have reached phase 2.
                Assert.Contains(LeftSideOfTheResultsFrame(game), c => c != Color.White);
                game.Steps(30, 0.1f);
                Assert.All(LeftSideOfTheResultsFrame(game), c => Assert.Equal(Color.White, c));
                Assert.Equal(2, results.CurrentPhase);
                // A score of 61 lies in the range that grades E, below the 500 that gives D.
                Assert.Equal("E", results.Grade);

                // A on the results leaves the zone, shows the menu and stores 61 and E as level
                // 0's record, both in memory and in the XML save file.
                game.Press(Keys.A);
                Assert.DoesNotContain(zone, game.Components);
                Assert.Contains(game.convexMenu, game.Components);
                Assert.Equal(61, game.convexMenu.levels[0].score);
                Assert.Equal("E", game.convexMenu.levels[0].grade);
                using (FileStream file = File.OpenRead(GameHarness.SaveFile))
                {
                    ConvexGameData saved = (ConvexGameData)new XmlSerializer(typeof(ConvexGameData)).Deserialize(file);
                    Assert.Equal(61, saved.Levels[0].score);
                    Assert.Equal("E", saved.Levels[0].grade);
                }

                //The N E W   R E C O R D fades in, white
                PopUpMessage record = GameHarness.Private<PopUpMessage>(game.convexMenu, "recordPopUp");
                Assert.Equal("N E W   R E C O R D", record.Message);
                // After 30 Steps the pop-up's colour is white, yet its Alpha is still between 1
                // and 254, so it is still fading.
                game.Steps(30);
                Assert.Equal(Color.White, new Color(record.Color, 255));
                Assert.InRange(record.Alpha, 1, 254);
            }
        }

        [Theory]
        [InlineData(0, "F")]
        [InlineData(499, "E")]
        [InlineData(500, "D")]
        [InlineData(1000, "C")]
        [InlineData(5000, "B")]
        [InlineData(10000, "A")]
        [InlineData(100000, "S")]
        [InlineData(100000000, "SS")]
        [InlineData(100000000000, "SSS")]
        public void ResultsCountTheScoreUpAndGradeIt(long score, string grade)
        {
            // Runs a ResultScreen on its own with frames of 0.1 s and no GameHarness.
            ResultScreen results = new ResultScreen(score);
            GameTime frame = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(0.1));
            // Phase 0 must end within 22 frames.
            for (int i = 0; i < 22 && results.CurrentPhase < 1; i++)
                results.Update(frame);
            Assert.Equal(1, results.CurrentPhase);
            // During phase 1 currentScore stays below the final score (only a score of 0 can equal
            // it early), and it must reach phase 2 within 60 frames, ending exactly on the score.
            for (int i = 0; i < 60 && results.CurrentPhase < 2; i++)
            {
                Assert.True(GameHarness.Private<long>(results, "currentScore") < score || score == 0);
                results.Update(frame);
            }
            Assert.Equal(score, GameHarness.Private<long>(results, "currentScore"));
            // 12 more frames settle the grade. Going by the cases: 0 gives F, 499 still E, 500 D,
            // 1000 C, 5000 B, 10000 A, 100000 S, 100000000 SS and 100000000000 SSS.
            for (int i = 0; i < 12; i++)
                results.Update(frame);
            Assert.Equal(grade, results.Grade);
            Assert.Equal(grade, GameHarness.Private<string>(results, "grade"));
        }

        [Fact]
        public void PauseMenuMovesResumesAndShowsInstructions()
        {
            using (GameHarness game = new GameHarness())
            {
                ConvexGame zone = game.StartZone(0);
                game.Steps(31, 0.1f);
                // While paused the piece does not drop, even over 30 frames of 0.1 s.
                game.Press(Keys.Enter);
                Assert.True(GameHarness.Private<bool>(zone, "paused"));
                game.Steps(30, 0.1f);
                Assert.Equal(-1, PieceOf(zone).ColRow.Y);

                game.Press(Keys.Up);
                Assert.Equal(3, GameHarness.Private<int>(zone, "pauseSelection"));
                // Two Downs from 3 reach 4, and A there opens the instructions; Down and A while
                // they show leave the selection at 4.
                game.Press(Keys.Down, Keys.Down, Keys.A);
                Assert.Equal(4, GameHarness.Private<int>(zone, "pauseSelection"));
                game.Press(Keys.Down, Keys.A);
                Assert.Equal(4, GameHarness.Private<int>(zone, "pauseSelection"));
                // B closes the instructions and sets the selection to 1 while the game stays
                // paused; Up then A resumes.
                game.Press(Keys.B);
                Assert.Equal(1, GameHarness.Private<int>(zone, "pauseSelection"));
                Assert.True(GameHarness.Private<bool>(zone, "paused"));
                game.Press(Keys.Up, Keys.A);
                Assert.False(GameHarness.Private<bool>(zone, "paused"));

                // B on the pause menu resumes play, and so does a second Enter.
                game.Press(Keys.Enter, Keys.B);
                Assert.False(GameHarness.Private<bool>(zone, "paused"));
                game.Press(Keys.Enter, Keys.Enter);
                Assert.False(GameHarness.Private<bool>(zone, "paused"));
            }
        }
    }
}
