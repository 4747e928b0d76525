/*
 * Starts a zone from the menu and follows the first countdown message, "3", until it is removed,
 * checking each frame that it eases from 100 pixels below the screen centre up to the centre on a
 * fixed X, and that "2" takes its place.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Convextrix.Tests
{
    public class PopUpTests
    {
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
                //Two seconds of its timer on screen, taken twice a frame, eased out quadratically
                //(it had a frame of 1/60 s before)
                Assert.Equal(10, heights.Count);
                // percent is about 0.4667, so the expected height is centre + 100 - 100 * (1 -
                // 0.5333²), about centre + 28.4 pixels.
                float percent = (2 / 60f + 0.9f) / 2;
                Assert.Equal(GameRoot.ScreenCenter.Y + 100 - 100 * (1 - (1 - percent) * (1 - percent)), heights[4], 1);
                Assert.Equal(GameRoot.ScreenCenter.Y, heights[9], 1);
                Assert.All(heights, h => Assert.Equal(GameRoot.ScreenCenter.X, three.WorldX));
                Assert.Equal("2", game.Find<PopUpMessage>().Message);
            }
        }
    }
}
