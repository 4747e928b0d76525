using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarsaNor;

namespace Convextrix
{
    /// <summary>
    /// This is the screen that shows up when you complete a level
    /// </summary>
    public class ResultScreen
    {
        #region Fields
        /// <summary>
        /// The actual score that was obtained
        /// </summary>
        private long realScore;

        /// <summary>
        /// The score, not the real score, that is currenty being shown on the screen
        /// </summary>
        private long currentScore;

        /// <summary>
        /// Which area of animation ("cutscene") we're currently in
        /// </summary>
        private int currentPhase = -1;

        /// <summary>
        /// The actual grade
        /// </summary>
        private String realGrade = "F";

        /// <summary>
        /// The current grade that might have a non realGrade value in it during cutscene
        /// </summary>
        private String grade = "F";

        /// <summary>
        /// The color of all the stuff
        /// </summary>
        private Color currentColor = new Color(255, 255, 255, 0);

        /// <summary>
        /// How much time has passed in the current phase/area
        /// </summary>
        private float currentPhaseTime = 0;

        private float currentPhaseGoal = 1;

        /// <summary>
        /// The list of grades to use as animaions during cutscene
        /// </summary>
        private string[] gradeSelection = new string[] { "F", "E", "D", "C", "B", "A", "S", "SS", "SSS" };
        #endregion

        /// <summary>
        /// A regular constructor that takes in a score to show
        /// </summary>
        /// <param name="realScore"></param>
        public ResultScreen(long realScore)
        {
            this.realScore = realScore;
        }

        #region Properities
        /// <summary>
        /// The actual score that was earned in this level
        /// </summary>
        public long RealScore
        {
            get { return realScore; }
        }

        /// <summary>
        /// The current animation phase
        /// </summary>
        public int CurrentPhase
        {
            get { return currentPhase; }
        }

        /// <summary>
        /// The actual grade
        /// </summary>
        public String Grade
        {
            get { return realGrade; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The update function.
        /// * Phases or areas of animation:
        ///   * Has one second time between some of these
        ///   * -1 | Start up
        ///   * 0  | Display words and color
        ///   * 1  | Show the score, increasing from 0 to score
        ///   * 2  | Display random grades then show the final grade
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            switch (currentPhase)
            {
                case -1:
                {
                    if (currentPhaseTime >= currentPhaseGoal)
                    {
                        currentPhase++;
                        currentPhaseTime = 0;
                    }
                    break;
                }

                case 0:
                {
                    currentColor = GarsaNor.METweenLibrary.LerpColor(
                        new Color(1f, 1f, 1f, 0f), Color.White, Math.Min(1, currentPhaseTime / currentPhaseGoal), 
                        METweenEaseType.EaseOut);

                    if (currentPhaseTime >= currentPhaseGoal)
                    {
                        currentPhase++;
                        currentPhaseTime = 0;
                    }
                    break;
                }

                case 1:
                {
                    currentScore *= 2;
                    currentScore++;

                    if (currentScore >= realScore)
                    {
                        currentScore = realScore;
                        currentPhaseTime = 0;
                        currentPhase++;
                    }
                    break;
                }

                case 2:
                {
                    realGrade = DetermineGrade();

                    grade = gradeSelection[GameRoot.Random.RandInt(0, gradeSelection.Length - 1)];

                    if(currentPhaseTime >= currentPhaseGoal)
                    {
                        grade = realGrade;
                    }

                    break;
                }
            }

            currentPhaseTime += elapsedTime;
        }

        /// <summary>
        /// Determines the grade (the words, not the rank) for the player
        /// </summary>
        /// <returns></returns>
        private string DetermineGrade()
        {
            if (realScore == 0)
                return gradeSelection[0];
            else if (realScore > 0 && realScore < 500)
                return gradeSelection[1];
            else if (realScore >= 500 && realScore < 1000)
                return gradeSelection[2];
            else if (realScore >= 1000 && realScore < 5000)
                return gradeSelection[3];
            else if (realScore >= 5000 && realScore < 10000)
                return gradeSelection[4];
            else if (realScore >= 10000 && realScore < 100000)
                return gradeSelection[5];
            else if (realScore >= 100000 && realScore < 100000000)
                return gradeSelection[6];
            else if (realScore >= 100000000 && realScore < 100000000000)
                return gradeSelection[7];
            else return gradeSelection[gradeSelection.Length - 1];
        }

        /// <summary>
        /// This is the draw funciton that will display everyting on screen
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="gr"></param>
        /// <param name="sb"></param>
        public void Draw(GameTime gameTime, ref GameRoot gr, ref SpriteBatch sb)
        {
            sb.Draw(gr.PixelTexure, new Rectangle(100, 100, 824, 568),
                new Color(0, 0, 0, (int)(currentColor.A * 0.75f)));

            MEDraw.DrawRect(sb, gr.PixelTexure, new Rectangle(100, 107, 824, 568),
                new Color(255, 255, 255, (int)currentColor.A), 0.1f, true, 14);

            sb.DrawString(GameRoot.convexFont, "R E S U L T S",
                new Vector2(GameRoot.ScreenCenter.X, 150), currentColor, 0,
                GameRoot.convexFont.MeasureString("R E S U L T S") * 0.5f, 1, SpriteEffects.None, 0);

            sb.DrawString(GameRoot.convexFont, "S C O R E", new Vector2(200, 250), currentColor);
            sb.DrawString(gr.LargeFont, currentScore.ToString().PadLeft(12, GameRoot.CharZero),
                new Vector2(275, 305), currentColor);

            sb.DrawString(GameRoot.convexFont, "G R A D E", new Vector2(200, 470), currentColor);
            sb.DrawString(GameRoot.convexFont, grade, new Vector2(275, 535), currentColor);

            sb.DrawString(gr.DebugFont, "PRESS \"A\" TO CONTINUE",
                new Vector2(GameRoot.ScreenCenter.X, 630), currentColor, 0,
                gr.DebugFont.MeasureString("PRESS \"A\" TO CONTINUE") * new Vector2(0.5f, 0), 1,
                    SpriteEffects.None, 0);
        }
        #endregion
    }
}
