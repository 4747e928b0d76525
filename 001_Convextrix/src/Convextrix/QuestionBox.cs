using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarsaNor;

namespace Convextrix
{
    /// <summary>
    /// A yes or no question box shown over the game. While it is up its caller updates
    /// neither itself nor its inputs, so the box updates both.
    /// Choice 0 is yes, 1 is no.
    /// </summary>
    public class QuestionBox : DrawableGameComponent
    {
        public delegate void QuestionEvent(object sender, int choiceID);
        public event QuestionEvent ChoiceEvent;

        protected string question = "Q U I T ?";
        private static string[] choices = { "Y E S", "N O" };
        private int currentChoice = 1; //Start on "No"

        private MEInput input; //Xbox360 controller input
        private MEInput keyInput; //Keyboard input

        public QuestionBox(Game game, MEInput input, MEInput keyInput)
            : base(game)
        {
            this.input = input;
            this.keyInput = keyInput;
        }

        public override void Update(GameTime gameTime)
        {
            input.Update(gameTime);
            keyInput.Update(gameTime);

            if (keyInput.CheckKeyPress(Keys.Left) ||
                input.CheckGamePadPress(Buttons.DPadLeft) ||
                input.CheckThumbStickPress(true, false, true, -0.5f))
            {
                currentChoice = MEMath.Loop(currentChoice - 1, 0, 1);
                GameRoot.SFX_LEVEL_SWAP.Play();
            }
            if (keyInput.CheckKeyPress(Keys.Right) ||
                input.CheckGamePadPress(Buttons.DPadRight) ||
                input.CheckThumbStickPress(true, false, false, 0.5f))
            {
                currentChoice = MEMath.Loop(currentChoice + 1, 0, 1);
                GameRoot.SFX_LEVEL_SWAP.Play();
            }

            if (input.CheckGamePadPress(Buttons.A) || keyInput.CheckKeyPress(Keys.A))
                Choose(currentChoice);
            else if (input.CheckGamePadPress(Buttons.B) || keyInput.CheckKeyPress(Keys.B))
                Choose(1);

            base.Update(gameTime);
        }

        private void Choose(int choiceID)
        {
            if (ChoiceEvent != null)
                ChoiceEvent(this, choiceID);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            GameRoot g = Game as GameRoot;

            spriteBatch.Begin();
            //Cover the box in faded color.
            spriteBatch.Draw(g.PixelTexure, new Rectangle(212, 234, 600, 300), null, new Color(0, 0, 0, 0.75f), 0f, Vector2.Zero, SpriteEffects.None, 0.1f);

            //Draw box border.
            MEDraw.DrawRect(spriteBatch, g.PixelTexure, new Rectangle(212, 241, 600, 300), Color.White, 0f, true, 14f);

            Vector2 measured = GameRoot.convexFont.MeasureString(question);
            spriteBatch.DrawString(GameRoot.convexFont, question, new Vector2(GameRoot.ScreenCenter.X, 325), Color.White, 0f, measured * 0.5f, 0.8f, SpriteEffects.None, 0f);
            for (int i = 0; i < choices.Length; i++)
            {
                measured = GameRoot.convexFont.MeasureString(choices[i]);
                spriteBatch.DrawString(GameRoot.convexFont, choices[i], new Vector2(ChoiceX(i), 450), Color.White, 0f, measured * 0.5f, 0.8f, SpriteEffects.None, 0f);
            }

            //Draw Highlight plates around the chosen option
            measured = GameRoot.convexFont.MeasureString(choices[currentChoice]);
            spriteBatch.Draw(g.GetPieceTexture(4), new Vector2(ChoiceX(currentChoice) - measured.X * 0.5f - 60, 450 - 25), GameRoot.BlockColor[3]);
            spriteBatch.Draw(g.GetPieceTexture(4), new Vector2(ChoiceX(currentChoice) + measured.X * 0.5f + 10, 450 - 25), GameRoot.BlockColor[3]);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        private static float ChoiceX(int choiceID)
        {
            return GameRoot.ScreenCenter.X + (choiceID == 0 ? -140 : 140);
        }

        /// <summary>
        /// XNA's GameComponent took itself out of Game.Components when disposed; MonoGame's doesn't.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Game.Components.Remove(this);
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The question box that asks to leave the zone for the main menu.
    /// </summary>
    public class MainMenuBox : QuestionBox
    {
        public MainMenuBox(Game game, MEInput input, MEInput keyInput)
            : base(game, input, keyInput)
        {
            question = "M A I N   M E N U ?";
        }
    }
}
