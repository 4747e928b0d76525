/*
 * Keeps short-lived block-break effects (piece images and spark particles), and on each draw call
 * advances, renders and then discards finished ones. Effects are handed over through addEffect and
 * stay in the list until their time runs out. draw does both the update and the rendering, so it
 * is meant to run once per frame. It ends the caller's sprite batch and begins it again in
 * additive mode, leaving it open.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarsaNor;

namespace Convextrix
{
    public class BreakEffectList
    {
        List<BreakEffectElement> effects = new List<BreakEffectElement>();
        Color c = new Color();

        public BreakEffectList() { }

        public void addEffect(BreakEffectElement bei)
        { 
            effects.Add(bei);
        }

        public void draw(GameTime gameTime, SpriteBatch sb, GameRoot gr, ref Matrix matrix)
        {
            sb.End();
            // Restarted with the caller's matrix, so effects share the scene transform but blend
            // additively.
            sb.Begin(SpriteBlendMode.Additive, SpriteSortMode.BackToFront, SaveStateMode.None, matrix);
            foreach (BreakEffectElement bei in effects)
            {
                bei.timeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // frame must be at least 1, since it indexes BlockColor at frame-1.
                c = GameRoot.BlockColor[bei.frame-1];
                // Alpha fades linearly over 0.75 s: timeLeft 0.375 gives 128, and longer spark
                // lifetimes (up to 1 s, giving 341) clamp to 255.
                c.A = (byte)Math.Min(255f, Math.Max(0f, 256f * (bei.timeLeft / 0.75f)));
                if (!(bei is BreakEffectSpark))
                    sb.Draw(gr.GetPieceTexture(bei.frame), bei.position - new Vector2(25f * (bei.scale - 1)), null, c, 0, Vector2.Zero, bei.scale, SpriteEffects.None, 0.1f);
                else //Spark Logic
                    sb.Draw(GameRoot.PARTICLE, bei.position - new Vector2(25f * (bei.scale - 1)), null, c, 0,new Vector2(5),bei.scale,SpriteEffects.None,0.1f);
                bei.Update(gameTime);
                if (bei.timeLeft <= 0)
                    bei.done = true;
            }
            // Removing from the end keeps the remaining indices valid.
            for(int i = effects.Count-1;i >= 0;i--)
            {
                if (effects[i].done)
                    effects.RemoveAt(i);
            }
        }
    }

    public class BreakEffectParticle
    {
        /// <summary>
        /// Launch velocity is a random sideways drift plus a fixed upward push.
        /// </summary>
        public Vector2 speed = new Vector2(GameRoot.Random.RandFloat(-10f,10f),-9f);
        public Vector2 position;
        public float scale = 1;
        public float timeLeft = 0.75f;
        public bool done = false;

        public BreakEffectParticle( Vector2 position)
        {
            this.position = position;
        }

        public virtual void Update(GameTime gameTime)
        {
            position += speed;
            // Gravity is applied per update call, not scaled by elapsed time.
            speed.Y += 1f / 2;
        }
    }


    public class BreakEffectElement : BreakEffectParticle
    {
        public int frame;

        public BreakEffectElement(int frame, Vector2 position)
            : base(position)
        {this.frame = frame;}
    }


    public class BreakEffectSpark : BreakEffectElement
    {
        public BreakEffectSpark(int frame, Vector2 position)
            : base(frame, position)
        {
            // Random direction with a magnitude from 0 to 4.
            float x = GameRoot.Random.RandFloat(0, 4) * MEMath.Cos(GameRoot.Random.RandFloat(0, 360),false);
            float y = GameRoot.Random.RandFloat(0, 4) * MEMath.Sin(GameRoot.Random.RandFloat(0, 360), false);
            speed = new Vector2(x, y);
            timeLeft = GameRoot.Random.RandFloat(0.1f, 1f);
            // Moves the spawn point 25 pixels right and down from the given position.
            this.position += new Vector2(25f);
        }


        public override void Update(GameTime gameTime)
        {
            position += speed;
            speed.Y += 1f / 100f;
            // A new random scale on every update makes sparks flicker in size.
            scale = GameRoot.Random.RandFloat(0.1f, 2f);
        }
    }

}
