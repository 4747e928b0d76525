// XNA 3.1 stand-in: SpriteBlendMode, SaveStateMode and the SpriteBatch.Begin overloads that
// take them, which MonoGame (the XNA 4 API) lacks. Each hands on to MonoGame's own Begin.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// XNA 3.1's SpriteBlendMode also has None; this one has only these two.
    /// </summary>
    public enum SpriteBlendMode
    {
        AlphaBlend,
        Additive
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    public static class SpriteBatchXna31
    {
        // XNA 3.1's AlphaBlend did not premultiply.
        private static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            switch (blendMode)
            {
                case SpriteBlendMode.Additive:
                    return BlendState.Additive;
                default:
                    return BlendState.NonPremultiplied;
            }
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
        }

        // XNA 4 restores no device state after End, so the SaveStateMode changes nothing.
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            spriteBatch.Begin(sortMode, ToBlendState(blendMode));
        }

        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
        {
            spriteBatch.Begin(sortMode, ToBlendState(blendMode), null, null, null, null, transformMatrix);
        }
    }
}
