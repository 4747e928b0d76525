/*
 * Pairs a texture with a cached centre point at half its width and height, so callers read the
 * centre without recomputing it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor
{
    public class METexture2D
    {
        Vector2 textureCenter;
        Texture2D texture;

        public float Width
        {
            get { return texture.Width; }
        }

        public float Height
        {
            get { return texture.Height; }
        }

        public Texture2D Texture
        {
            get { return texture; }
            // The centre is cached, so it is recomputed whenever the texture changes, e.g. a 64x32
            // texture gives (32, 16).
            set
            {
                texture = value;
                textureCenter = new Vector2(texture.Width * 0.5f, texture.Height * 0.5f);
            }
        }

        public METexture2D(Texture2D texture)
        {
            this.texture = texture;
            textureCenter = new Vector2(texture.Width * 0.5f, texture.Height * 0.5f);
        }

        public float CenterX
        {
            get { return textureCenter.X; }
        }

        public float CenterY
        {
            get { return textureCenter.Y; }
        }

        public Vector2 Center
        {
            get { return textureCenter; }
        }
    }
}
