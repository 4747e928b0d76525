using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarsaNor;
using Xunit;

namespace Convextrix.Tests
{
    public class PopUpTests
    {
        [Fact]
        public void QuadEaseOutIsAQuadraticEaseOut()
        {
            Assert.Equal(0f, METween.ConvertPercentage(METweenEaseType.Quad_EaseOut, 0f));
            Assert.Equal(0.75f, METween.ConvertPercentage(METweenEaseType.Quad_EaseOut, 0.5f));
            Assert.Equal(1f, METween.ConvertPercentage(METweenEaseType.Quad_EaseOut, 1f));
        }

        [Fact]
        public void CountdownScrollsFromBelowTheCentreToTheCentre()
        {
            using (GameHarness game = new GameHarness())
            {
                game.Press(Keys.Enter, Keys.A);
                PopUpMessage three = game.Find<PopUpMessage>();
                Assert.Equal("3", three.Message);

                List<float> heights = new List<float>();
                while (game.Components.Contains(three))
                {
                    game.Step(0.1f);
                    heights.Add(three.WorldY);
                }
                //Two seconds on screen, eased out quadratically (it had a frame of 1/60 s before)
                Assert.Equal(20, heights.Count);
                float percent = (1 / 60f + 0.9f) / 2;
                Assert.Equal(GameRoot.ScreenCenter.Y + 100 - 100 * (1 - (1 - percent) * (1 - percent)), heights[9], 1);
                Assert.Equal(GameRoot.ScreenCenter.Y, heights[19], 1);
                Assert.All(heights, h => Assert.Equal(GameRoot.ScreenCenter.X, three.WorldX));
                Assert.Equal("2", game.Find<PopUpMessage>().Message);
            }
        }

        [Fact]
        public void NewRecordFadesInToGold()
        {
            using (GameHarness game = new GameHarness())
            {
                game.Press(Keys.Enter);
                game.convexMenu.createNewRecord = true;
                game.convexMenu.TestPopUp();
                METweenColor fade = game.Find<METweenColor>();
                PopUpMessage record = (PopUpMessage)fade.Obj;

                game.Step(0.05f);
                Assert.Equal(new Color(Color.Gold, 0), new Color(record.Color, 0));
                Assert.InRange(record.Alpha, 0, 10);
                game.Steps(24, 0.05f);
                Assert.InRange(record.Alpha, 100, 160);
                game.Steps(26, 0.05f);
                Assert.Equal(Color.Gold, record.Color);
                Assert.DoesNotContain(fade, game.Components);
            }
        }
    }
}
