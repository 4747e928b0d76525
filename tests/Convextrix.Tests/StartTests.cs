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
                Assert.Equal(10, game.levelThumbTexture.Count(t => t != null));
                Assert.Equal(50, game.GetPieceTexture(6).Width);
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
                GraphicsDevice device = game.GraphicsDevice;
                RenderTarget2D target = new RenderTarget2D(device, 64, 64);
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                MEDraw draw = new MEDraw(device);
                draw.DrawRectangle(new Rectangle(8, 8, 16, 16), Color.Red);
                draw.DrawCircle(new Vector2(48, 48), 8, 36, Color.Lime);
                device.SetRenderTarget(null);

                Color[] pixels = new Color[64 * 64];
                target.GetData(pixels);
                Assert.Equal(Color.Red, pixels[16 * 64 + 16]);
                Assert.Equal(Color.Black, pixels[4 * 64 + 4]);
                Assert.Equal(Color.Black, pixels[16 * 64 + 28]);
                Assert.Equal(Color.Lime, pixels[48 * 64 + 48]);
                Assert.Equal(Color.Black, pixels[48 * 64 + 30]);
            }
        }
    }
}
