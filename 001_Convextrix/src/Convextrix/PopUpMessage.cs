/*
 * A line of text is carried by a tween over a set time and drawn with its own sprite batch and
 * transform. When the tween ends, the text removes and disposes itself. While paused, the tween is
 * not advanced and the text is drawn dimmed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarsaNor;

namespace Convextrix
{
    public class PopUpMessage : MEObj2D
    {
        SpriteFont font;
        string message;

        METweenPos2D timer;

        public bool paused = false;

        public string Message
        {
            get { return message; }
        }

        Matrix drawMatrix;

        public PopUpMessage(SpriteFont font, string message, Vector4 position, float timeOnScreen, Matrix drawMatrix, Game game)
            :base(game)
        {
            this.drawMatrix = drawMatrix;
            this.font = font;
            this.message = message;
            // The position vector packs two points: X,Y and Z,W are passed to the tween as
            // separate Vector2 values, and timeOnScreen is the tween's duration.
            timer = new METweenPos2D(this, METweenEaseType.Quad_EaseOut, METweenCoorType.XY, new Vector2(position.X, position.Y), new Vector2(position.Z, position.W), timeOnScreen, 0, new bool[] { true, true }, game);
            Color = Color.White;
            // The tween's end event is what ends the message's life, so no other caller needs to
            // remove it.
            timer.EndEvent += new METimer.METimerEvent(Destroy);
            Depth = 0.00001f;

            // Under BackToFront sorting, depth 0 draws after the default 0.00001, so this text
            // lands on top.
            if (message == "NEW RECORD")
                Depth = 0.0f;
        }

        public override void Update(GameTime gameTime)
        {
            // Skipping the tween update freezes the motion and also delays the end event, so a
            // paused message never expires.
            if (!paused)
            {
                timer.Update(gameTime);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState, drawMatrix);
           
            if (paused)
            {
                Color = new Color(Color, 92);
            }
            else
            {
                // Any other message gets full alpha back after a pause.
                if (message != "N E W   R E C O R D")
                    Color = new Color(Color, 255);
            }
            

            MEDraw.DrawString(spriteBatch,
                             font,
                             message,
                             WorldPosition,
                             Vector2.One/LocalScale,
                             0,
                             Vector2.One * 0.5f,
                             Color,
                             Depth,
                             SpriteEffects.None);

            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// The message is taken out of Components before disposal so the game stops updating and
        /// drawing it.
        /// </summary>
        public void Destroy(object sender)
        {
            Game.Components.Remove(this);
            Dispose();
            timer.Dispose();
        }
    }
}
