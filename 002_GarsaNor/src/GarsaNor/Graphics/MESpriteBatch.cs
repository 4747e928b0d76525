/*
 * Extends SpriteBatch with Start and Stop calls that track whether a batch is open. A repeated
 * Start is ignored while a batch is open, and Stop ends one only when a Start opened it. Each
 * Start overload forwards its arguments to the matching Begin overload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor
{
    public class MESpriteBatch : SpriteBatch
    {
        /// <summary>
        /// Changed only by Start and Stop; calling Begin or End directly leaves it as it was.
        /// </summary>
        bool active = false;
        public bool Active
        {
            get { return active; }
        }

        public MESpriteBatch(GraphicsDevice graphics)
            : base(graphics)
        {
        }

        public void Start()
        {
            if (!active)
            {
                active = true;
                this.Begin();
            }
        }

        public void Start(SpriteBlendMode blendMode)
        {
            if (!active)
            {
                active = true;
                this.Begin(blendMode);
            }
        }

        public void Start(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode saveState)
        {
            if (!active)
            {
                active = true;
                this.Begin(blendMode, sortMode, saveState);
            }
        }

        public void Start(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix matrix)
        {
            if (!active)
            {
                active = true;
                this.Begin(blendMode, sortMode, stateMode, matrix);
            }
        }

        /// <summary>
        /// The flag is cleared before End runs, so if End throws the wrapper still reports the
        /// batch as closed.
        /// </summary>
        public void Stop()
        {
            if (active)
            {
                active = false;
                this.End();
            }
        }
    }
}
