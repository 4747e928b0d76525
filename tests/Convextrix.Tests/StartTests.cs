/*
 * Starts the game and checks the main menu, the loaded content, the shared font and sounds, a
 * drawn frame's pixels, and that Enter sets PLAYER_ASSIGNED. A second test draws an MEDraw
 * rectangle and circle into a 32-pixel-wide render and reads back single pixels, indexed as y * 32
 * + x.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarsaNor;
using Xunit;

namespace Convextrix.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameStartsToTheMainMenuWithItsContent()
        {
            using (GameHarness game = new GameHarness())
            {
                game.Steps(3);
                Assert.Contains(game.convexMenu, game.Components);
                Assert.NotNull(game.Find<GamerServicesComponent>());
                Assert.NotNull(GameRoot.convexFont);
                Assert.NotNull(GameRoot.SFX_MOVE);
                // Ten level thumbnails are loaded, piece texture 6 is 50 pixels wide, and effect 3
                // is a BasicEffect.
                Assert.Equal(10, game.levelThumbTexture.Count(t => t != null));
                Assert.Equal(50, game.GetPieceTexture(6).Width);
                Assert.IsType<BasicEffect>(game.GetEffect(3));
                //A frame's top edge: both corners and the line between them
                Color[] pixels = game.Render(sb => { sb.Begin(); game.drawFrame(Vector2.Zero, 32, 10); sb.End(); });
                // Row 2 of a frame drawn at the origin, 32 wide and 10 high, is white at x 16 and
                // x 30.
                Assert.Equal(Color.White, pixels[2 * 32 + 16]);
                Assert.Equal(Color.White, pixels[2 * 32 + 30]);
                Assert.False(GameRoot.PLAYER_ASSIGNED);

                game.Press(Keys.Enter);
                Assert.True(GameRoot.PLAYER_ASSIGNED);
            }
        }

        [Fact]
        public void MEDrawFillsARectangle()
        {
            using (GameHarness game = new GameHarness())
            {
                Color[] pixels = game.Render(sb =>
                {
                    MEDraw draw = new MEDraw(game.GraphicsDevice);
                    draw.DrawRectangle(new Rectangle(4, 4, 8, 8), Color.Red);
                    draw.DrawCircle(new Vector2(24, 24), 4, 100, Color.Lime);
                });
                // The rectangle at (4,4) of size 8 covers x and y 4 to 11: (8,8) is red, while
                // (2,2) and (14,8) stay black.
                Assert.Equal(Color.Red, pixels[8 * 32 + 8]);
                Assert.Equal(Color.Black, pixels[2 * 32 + 2]);
                Assert.Equal(Color.Black, pixels[8 * 32 + 14]);
                // The circle at (24,24) with radius 4 is filled: its centre is lime, and (15,24),
                // nine pixels to the left, is black.
                Assert.Equal(Color.Lime, pixels[24 * 32 + 24]);
                //At 330 degrees, past the 300 that whole-degree steps of 360 / 100 reach
                Assert.Equal(Color.Lime, pixels[22 * 32 + 26]);
                Assert.Equal(Color.Black, pixels[24 * 32 + 15]);
            }
        }
    }
}
