/*
 * Runs the main menu: it waits for a controller or keyboard to claim the game, loads that player's
 * saved high scores, and then lets the player turn a ring of ten level thumbnails, start a level,
 * quit, or open the credits, instructions or trial panels. Update routes each frame to player
 * capture or to UpdateWork, and does nothing while the Guide or a quit question box is open.
 * UpdateWork changes the selected index, a goal angle and a display-state string. Draw reads those
 * fields to place the ring, the selected level's name, score and grade, and any overlay. Save data
 * arrives asynchronously through GetLoadData, which replaces gameData and levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarsaNor;

namespace Convextrix
{
    /// <summary>
    /// Per-level record of best score and grade; ConvexMenu keeps one per level, indexed like
    /// LevelNames.
    /// </summary>
    public struct ConvexLevelData
    {
        public long score;
        public string grade;

        public ConvexLevelData(long score, string grade)
        {
            this.score = score;
            this.grade = grade;
        }

        /// <summary>
        /// The name of each level
        /// </summary>
        public static string[] LevelNames = 
        {
            "N E O P H Y T E",
            "C O N C A V I T Y", "D I V I S I O N S", "Q U A D R A T I C",
            "P Y R A M I D", "T O W E R", "S T O R A G E", 
            "C I T Y S C A P E", "D I S U N I O N", "A L O N E"
        };
    }

    /// <summary>
    /// This is the class that represents the Main Menu like state of the game:
    /// * Starting up
    /// * Choosing a level
    /// * Asking whether "The real Player"
    /// </summary>
    public class ConvexMenu : DrawableGameComponent
    {
        //None-feature-member fields----------------------------------------------------------------
        public ConvexGameData gameData = new ConvexGameData();
        /// <summary>
        /// Ten entries, matching the ten LevelNames and the 36-degree step (360 / 10) used to space
        /// thumbnails in Draw.
        /// </summary>
        public ConvexLevelData[] levels = new ConvexLevelData[10];
        /// <summary>
        /// Frames the left (index 0) and right (index 1) inputs have been held; drives auto-repeat
        /// in UpdateWork.
        /// </summary>
        private int[] downTime = new int[2];
        /// <summary>
        /// Overlay state, compared as a string: "none", "show trial", "credits" or "instructions".
        /// </summary>
        private string currentDisplay = "none";
        //------------------------------------------------------------------------------------------

        //Feature fields----------------------------------------------------------------------------
        //For the selection of levels
        public int currentHighlight = 0; //Which level is "Selected", swapped with Left and Right
        /// <summary>
        /// Eased toward goalAngle by 10% of the gap each UpdateWork, e.g. from 0 with goal 36 it
        /// becomes 3.6, then 6.84.
        /// </summary>
        public float currentAngle = 0; //The actual angle to be used for drawing, lerp to goalAngle
        /// <summary>
        /// Changes by 36 per step and is never wrapped, so it can grow past 360 or below 0; the
        /// thumbnail positions repeat every 360.
        /// </summary>
        public int goalAngle = 0; //The goal angle that the currentAngle is supposed to lerp towards
        public MEInput input; //Xbox360 controller input
        public MEInput keyInput; //Keyboard input

        /// <summary>
        /// While true, Update skips UpdateWork so the question box is the only thing reading input.
        /// </summary>
        private bool qBoxPresent = false;

        //For testing purposes
        public bool createNewRecord = false;
        /// <summary>
        /// Non-null while a "new record" message is showing; UpdateWork blocks navigation until its
        /// Disposed handler clears it.
        /// </summary>
        private PopUpMessage recordPopUp;
        //------------------------------------------------------------------------------------------

        /// <summary>
        /// The constructor for a level that will have no highscores
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerIndex"></param>
        public ConvexMenu(Game game, PlayerIndex playerIndex)
            : base(game)
        {
            // Both the gamepad and keyboard readers are built for the same player index and polled
            // together in UpdateWork.
            input = new MEInput(game, MEInputType.GamePad, playerIndex);
            keyInput = new MEInput(game, MEInputType.Keyboard, playerIndex);

            for (int i = 0; i < levels.Length; i++)
            {
                // Default record for each level: score 0 and grade "F", shown until a save file
                // replaces them.
                levels[i] = new ConvexLevelData(0, "F");
            }

            // Hands the default array to gameData, which GetLoadData and the save code work with.
            gameData.Levels = levels;

            // Hooks the load callback only if saving was possible when the menu was built;
            // CatchPlayer recomputes canSaveLoad later but does not re-register it.
            if (GameRoot.canSaveLoad)
            {
                ((GameRoot)game).saveLoad.loadComplete = new MESaveLoadEvent(GetLoadData);
            }
        }

        /// <summary>
        /// This constructor is used to setup the menu with any already recorded highscores
        /// </summary>
        /// <param name="game"></param>
        /// <param name="playerIndex"></param>
        /// <param name="levels"></param>
        public ConvexMenu(Game game, PlayerIndex playerIndex, ConvexLevelData[] levels)
            : base(game)
        {
            // Unlike the other constructor, this one does not register GetLoadData and leaves
            // gameData with its own default level array.
            input = new MEInput(game, MEInputType.GamePad, playerIndex);
            keyInput = new MEInput(game, MEInputType.Keyboard, playerIndex);

            this.levels = levels;          
        }

        public override void Update(GameTime gameTime)
        {
            // While the system Guide overlay is visible, all menu input is ignored for that frame.
            if (Guide.IsVisible == true)
            {
                base.Update(gameTime);
                return;
            }
            
            // Before a player is assigned, only CatchPlayer runs; afterward, UpdateWork does the
            // per-frame work.
            if (!qBoxPresent)
            {
                if (GameRoot.PLAYER_ASSIGNED == true)
                {
                    UpdateWork(gameTime);
                }
                else CatchPlayer(gameTime);
            }

            base.Update(gameTime);
        }

        private void CatchPlayer(GameTime gameTime)
        {
            // Checks indices One through Four in order; the first with Start pressed or Enter down
            // becomes the player, and the break stops the search.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (GamePad.GetState(i).Buttons.Start == Microsoft.Xna.Framework.Input.ButtonState.Pressed ||
                    Keyboard.GetState(i).IsKeyDown(Keys.Enter))
                {
                    GameRoot.CURRENT_PLAYER_INDEX = i;
                    GameRoot.PLAYER_ASSIGNED = true;
                    input.playerNum = i;

                    // Saving is allowed only when a signed-in gamer has the chosen index;
                    // otherwise no load is started and the default records remain.
                    GameRoot.canSaveLoad = false;

                    foreach (SignedInGamer sig in Gamer.SignedInGamers)
                    {
                        if (sig.PlayerIndex == i)
                            GameRoot.canSaveLoad = true;
                    }

                    if (GameRoot.canSaveLoad)
                    {
                        //Load some data
                        ((GameRoot)Game).saveLoad.StartLoad("ConvexData", "Convex.sav", typeof(ConvexGameData),
                            GameRoot.CURRENT_PLAYER_INDEX);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// This is the function that will do all the work when it comes to updating
        /// the Convex Menu
        /// </summary>
        public void UpdateWork(GameTime gameTime)
        {
            // Both inputs and the pop-up are advanced before any checks, so press detection uses
            // this frame's state.
            input.Update(gameTime);
            keyInput.Update(gameTime);
            if (this.recordPopUp != null) recordPopUp.Update(gameTime);

            // Navigation and menu commands are taken only when no overlay or record pop-up is
            // open; otherwise the else branch handles closing and the trial panel.
            if (currentDisplay == "none" && recordPopUp == null)
            {
                // A step fires on a fresh press, on a thumbstick push past -0.5, or as auto-repeat
                // once the button has been held 15 frames and then on every third frame (15, 18,
                // 21, …).
                if (keyInput.CheckKeyPress(Keys.Left) ||
                    input.CheckGamePadPress(Buttons.DPadLeft) ||
                    input.CheckThumbStickPress(true, false, true, -0.5f) ||
                    downTime[0] >= 15 && downTime[0] % 3 == 0)
                {
                    //Previous Locale
                    currentHighlight = MEMath.Loop(currentHighlight - 1, 0, 9);
                    // Moving to the previous level turns the ring by +36, so the wanted thumbnail
                    // (drawn at currentAngle + 36 * i) comes to the same spot as the last one.
                    goalAngle += 36;

                    GameRoot.SFX_LEVEL_SWAP.Play(1, 0, -1);
                }
                if (keyInput.CheckKeyPress(Keys.Right) ||
                    input.CheckGamePadPress(Buttons.DPadRight) ||
                    input.CheckThumbStickPress(true, false, false, 0.5f) ||
                    downTime[1] >= 15 && downTime[1] % 3 == 0)
                {
                    //Next Locale
                    currentHighlight = MEMath.Loop(currentHighlight + 1, 0, 9);
                    // The next level turns the ring by -36, the mirror of the left step; the last
                    // argument of Play pans the sound toward the side moved to.
                    goalAngle -= 36;

                    GameRoot.SFX_LEVEL_SWAP.Play(1, 0, 1);
                }

                // Held counts follow only the D-pad and arrow keys, so the thumbstick gets no
                // auto-repeat. Any release resets the count to 0.
                if (input.IsGamePadButtonDown(Buttons.DPadLeft) || keyInput.IsKeyDown(Keys.Left))
                    downTime[0]++;
                else downTime[0] = 0;
                if (input.IsGamePadButtonDown(Buttons.DPadRight) || keyInput.IsKeyDown(Keys.Right))
                    downTime[1]++;
                else downTime[1] = 0;

                if (input.CheckGamePadPress(Buttons.A) ||
                    keyInput.CheckKeyPress(Keys.A))
                {
                    GameRoot.SFX_LEVEL_SELECT.Play();
                    // In trial mode only the first level (index 0) starts; choosing any other
                    // level opens the trial panel instead.
                    if (currentHighlight > 0 &&
                        Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        currentDisplay = "show trial";
                    }
                    else ((GameRoot)Game).StartGame(currentHighlight);
                }
                else if (input.CheckGamePadPress(Buttons.Back) ||
                    keyInput.CheckKeyPress(Keys.Escape))
                {
                    GameRoot.SFX_LEVEL_SELECT.Play();
                    // The question box shares this menu's input readers; its choice comes back
                    // through ExitDecision.
                    QuestionBox qBox = new QuestionBox(Game, input, keyInput);
                    Game.Components.Add(qBox);
                    qBoxPresent = true;

                    qBox.ChoiceEvent += new QuestionBox.QuestionEvent(ExitDecision);
                }
                else if (input.CheckGamePadPress(Buttons.Y) ||
                    keyInput.CheckKeyPress(Keys.Y))
                {
                    GameRoot.SFX_PAUSE.Play();
                    currentDisplay = "credits";
                }
                else if (input.CheckGamePadPress(Buttons.X) ||
                    keyInput.CheckKeyPress(Keys.X))
                {
                    GameRoot.SFX_PAUSE.Play();
                    currentDisplay = "instructions";
                }
            }
            else
            {
                // B closes any overlay. The sound plays only if a panel was actually open, not
                // when this branch was entered because of the record pop-up.
                if (input.CheckGamePadPress(Buttons.B) ||
                    keyInput.CheckKeyPress(Keys.B))
                {
                    if (currentDisplay != "none")
                        GameRoot.SFX_RESUME.Play();
                    currentDisplay = "none";
                }

                // Only the gamepad A button is checked here, and it acts only on the trial panel.
                if (input.CheckGamePadPress(Buttons.A))
                {
                    if (currentDisplay == "show trial")
                    {
                        // Sign-in is checked again for the current player: if signed in, the
                        // marketplace opens; if not, the sign-in prompt opens.
                        GameRoot.canSaveLoad = false;
                        foreach (SignedInGamer sig in Gamer.SignedInGamers)
                        {
                            if (GameRoot.CURRENT_PLAYER_INDEX == sig.PlayerIndex)
                                GameRoot.canSaveLoad = true;
                        }

                        if (GameRoot.canSaveLoad == true)
                        {
                            try
                            {
                                Guide.ShowMarketplace(GameRoot.CURRENT_PLAYER_INDEX);
                            }
                            catch (GamerPrivilegeException)
                            {
                                // A privilege error from the marketplace only plays the deny
                                // sound; the trial panel stays open.
                                GameRoot.SFX_ROTATE_DENY.Play();
                            }
                        }
                        else Guide.ShowSignIn(1, false);
                    }
                }
            }

            //Smooth out angle changing
            currentAngle = currentAngle * 0.9f + goalAngle * 0.1f;
        }

        /// <summary>
        /// This is a TEST function just to see if it could even work
        /// </summary>
        public void TestPopUp()
        {
            // Runs once per request: the flag is cleared after the pop-up is built, so later calls
            // do nothing until it is set again.
            if (createNewRecord == true)
            {
                GameRoot.SFX_LEVEL_UP.Play(1, -0.35f, 1);
                recordPopUp = new PopUpMessage(GameRoot.convexFont, "N E W   R E C O R D",
                    new Vector4(300, 625, 300, 625), 2.5f, Matrix.Identity, Game);
                recordPopUp.Color = Color.White;
                recordPopUp.LocalScale = new Vector2(1.25f);
                // Clearing the field on dispose reopens menu navigation in UpdateWork and stops
                // Draw from drawing the pop-up.
                recordPopUp.Disposed += new EventHandler(recordPopUp_Disposed);
                createNewRecord = false;
                // Fades the pop-up's alpha from transparent gold to opaque gold over 2.5 seconds,
                // matching the pop-up's 2.5 duration.
                METween colorTween = new METweenColor(recordPopUp, METweenEaseType.EaseInOut,
                    METweenColorChannel.A, new Color(Color.Gold, 0), Color.Gold, 2.50f, 0, new bool[] { true, true }, Game);
                Game.Components.Add(colorTween);
            }
        }

        /// <summary>
        /// This function is used to determine what the player wants to do in the exiting 
        /// decision question box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="choiceID"></param>
        private void ExitDecision(object sender, int choiceID)
        {
            // Choice 0 exits the game. Any other choice removes and disposes the box, then clears
            // qBoxPresent so Update resumes.
            if (choiceID == 0)
            {
                Game.Exit();
            }
            else
            {
                if (sender is QuestionBox)
                {
                    QuestionBox question = (sender as QuestionBox);
                    Game.Components.Remove(question);
                    question.Dispose();
                    qBoxPresent = false;
                }
            }
        }

        /// <summary>
        /// This determines how to handle MESaveLoad when the Load is done and passed to this 
        /// function
        /// </summary>
        /// <param name="sender"></param>
        public void GetLoadData(Object sender)
        { 
            // A non-null result replaces both gameData and the displayed levels. A null result (no
            // save yet) starts creating a save file under the same container and file names used
            // for loading.
            if (((MESaveLoad)sender).Data != null)
            {//Take the save data and povide it
                gameData = (ConvexGameData)((MESaveLoad)sender).Data;
                levels = gameData.Levels;
            }
            else //Create a new save data file if none exist
                ((GameRoot)Game).saveLoad.StartCreate("ConvexData", "Convex.sav", 
                    GameRoot.CURRENT_PLAYER_INDEX);
        }

        /// <summary>
        /// This function handles all the drawing aspects of the Convex game
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // The SpriteBatch comes from the game's services, and Game is assumed to be a GameRoot
            // for textures and fonts.
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            GameRoot gr = Game as GameRoot;
            // BackToFront sorting means a smaller layer depth is drawn later, on top. The many
            // small depth values below depend on this.
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None);
            MEDraw.DrawString(sb,
                GameRoot.convexFont,
                "C O N V E X T R I X",
                new Vector2(GameRoot.ScreenCenter.X, 75),
                new Vector2(1.25f),
                0,
                new Vector2(0.5f),
                Color.White, 0, SpriteEffects.None);

            for(int i = 0; i < levels.Length; i++)
            {
                // Centre of the thumbnail ring. Every thumbnail is offset from it by its own
                // angle, currentAngle + 36 * i.
                Vector2 position = new Vector2(768, GameRoot.ScreenCenter.Y - 50);

                Vector2 orbit = MEMath.CosSinVec(currentAngle + 36 * i, false);

                // After the swap on the next line, the component scaled by 720 becomes the
                // horizontal offset and the one scaled by 50 the vertical offset. This gives a
                // wide, flat orbit.
                orbit = new Vector2(50, 720) * orbit;

                Vector2 thumbPosition = new Vector2(orbit.Y, orbit.X) + position;

                // percent depends only on the thumbnail's height between 75 above and 50 below the
                // centre, and drives fade, scale and depth together.
                float percent = METween.TweenPercentage(thumbPosition.Y, position.Y - 75, position.Y + 50);

                Color thumbColor = Color.Lerp(Color.TransparentBlack, Color.White, percent);

                // The frame's depth is 1 - percent + 0.2, capped at 1, and the thumbnail's is 0.1
                // less, so each thumbnail sits just in front of its own frame. At percent 1 they
                // are 0.2 and 0.1.
                sb.Draw(gr.MenuTexture, thumbPosition, null, thumbColor, 0, 
                    new Vector2(gr.MenuTexture.Width, gr.MenuTexture.Height) * 0.5f, percent, SpriteEffects.None, 
                    Math.Min(1, 1 - percent + 0.2f));
                sb.Draw(gr.levelThumbTexture[i], thumbPosition, null, thumbColor, 0, 
                    new Vector2(gr.MenuTexture.Width, gr.MenuTexture.Height) * 0.5f, percent, SpriteEffects.None, 
                    1 - percent + 0.1f);
            }

            // Labels and values use depths 0.001–0.003, in front of the panel background at 0.004.
            sb.DrawString(GameRoot.convexFont, "Z O N E", new Vector2(95, 200), Color.White, 0, 
                new Vector2(), 0.5f, SpriteEffects.None, 0.003f);
            // Using the measured width as the origin right-aligns the name so it ends at x = 505.
            // The score and grade below are aligned the same way.
            sb.DrawString(GameRoot.convexFont, 
                ConvexLevelData.LevelNames[currentHighlight], 
                new Vector2(505, 250), 
                Color.White, 0,
                new Vector2(GameRoot.convexFont.MeasureString(
                    ConvexLevelData.LevelNames[currentHighlight]).X, 0),
                    0.75f, SpriteEffects.None, 0.003f);

            sb.DrawString(GameRoot.convexFont, "H I G H   S C O R E", new Vector2(95, 350),
                Color.White, 0, new Vector2(), 0.50f, SpriteEffects.None, 0.002f);
            // The score is padded on the left to 12 characters with GameRoot.CharZero, e.g. 4500
            // shows as eight pad characters followed by 4500.
            sb.DrawString(gr.LargeFont, levels[currentHighlight].score.ToString().PadLeft(12, GameRoot.CharZero), 
                new Vector2(505, 400),
                Color.White, 0,
                new Vector2(gr.LargeFont.MeasureString(
                levels[currentHighlight].score.ToString().PadLeft(12, GameRoot.CharZero)).X, 0),
                    1, SpriteEffects.None, 0.003f);

            sb.DrawString(GameRoot.convexFont, "G R A D E", new Vector2(95, 500),
                Color.White, 0, new Vector2(), 0.50f, SpriteEffects.None, 0.001f);
            sb.DrawString(GameRoot.convexFont, levels[currentHighlight].grade,
                new Vector2(505, 550),
                Color.White, 0,
                new Vector2(GameRoot.convexFont.MeasureString(levels[currentHighlight].grade).X, 0),
                    0.75f, SpriteEffects.None, 0.003f);

            // Translucent black panel behind the zone, score and grade text; its depth of 0.004
            // keeps it behind them.
            sb.Draw(gr.PixelTexure, new Rectangle(50, 175, 500, 500), null, new Color(0, 0, 0, 0.75f), 
                0, Vector2.Zero, SpriteEffects.None, 0.004f);
            MEDraw.DrawRect(sb, gr.PixelTexure, new Rectangle(50, 182, 500, 500), Color.White, 
                0.003f, true, 14);

            String pressStart;
            // Before a player is chosen, "PRESS START" is shown and the hint line is empty;
            // afterwards the control hints replace it.
            if (GameRoot.PLAYER_ASSIGNED == false)
            {
                pressStart = "";
                MEDraw.DrawString(sb, GameRoot.convexFont, "P R E S S   S T A R T",
                    new Vector2(GameRoot.ScreenCenter.X, GameRoot.ScreenRect.Bottom - 10), 
                    Vector2.One, 0, new Vector2(0.5f, 1f), Color.White, 0, SpriteEffects.None);
            }
            else pressStart = "\"Left / Right\" To Select Zone    " +
                "\"A\" To Begin    " +
                "\"X\" For Instructions    " +
                "\"Y\" For Credits    " +
                "\"Back\" To Quit";
            // The origin is half the measured width, so the hint line is centred horizontally on
            // the screen.
            sb.DrawString(gr.DebugFont, pressStart, 
                new Vector2(GameRoot.ScreenCenter.X, GameRoot.ScreenRect.Bottom - 50),
                Color.White, 0, 
                new Vector2(gr.DebugFont.MeasureString(pressStart).X * 0.5f, 0), 
                1, SpriteEffects.None, 0.0f);
            
            // Overlays use a depth just above 0, so they cover the menu. Any state other than
            // "credits" or "show trial" draws the instructions.
            if(currentDisplay != "none")
            {
                if (currentDisplay == "credits")
                {
                    // The credits image is drawn at its own size, centred, and shifted 20 pixels
                    // down.
                    sb.Draw(GameRoot.convexCredits, 
                        new Rectangle((int)(GameRoot.ScreenCenter.X - GameRoot.convexCredits.Width * 0.5f), 
                        (int)(GameRoot.ScreenCenter.Y - GameRoot.convexCredits.Height * 0.5f + 20), 
                        GameRoot.convexCredits.Width, GameRoot.convexCredits.Height),
                        null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.0000000001f);
                }
                else if (currentDisplay == "show trial")
                {
                    // The trial panel fills the screen minus a 100-pixel margin on each side, the
                    // same area DrawInstructions uses.
                    sb.Draw(GameRoot.convexDemo,
                        new Rectangle(GameRoot.ScreenRect.Left + 100, GameRoot.ScreenRect.Top + 100,
                        GameRoot.ScreenRect.Width - 200, GameRoot.ScreenRect.Height - 200),
                        null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.0000000001f);
                }
                else DrawInstructions(sb, gr);
            }
       
            // The batch ends before the pop-up's own Draw is called, so the pop-up is drawn
            // outside this batch.
            sb.End();

            if (this.recordPopUp != null) recordPopUp.Draw(gameTime);

            base.Draw(gameTime);
        }

        /// <summary>
        /// This function is used to draw the "Instructions" because I did not
        /// want to integrate it in with the original draw
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="gr"></param>
        public static void DrawInstructions(SpriteBatch sb, GameRoot gr)
        {
            // Static, so it draws only from GameRoot's static texture and screen rectangle. The gr
            // argument is not used.
            sb.Draw(GameRoot.convexInstructions, 
                new Rectangle(GameRoot.ScreenRect.Left + 100, GameRoot.ScreenRect.Top + 100, 
                GameRoot.ScreenRect.Width - 200, GameRoot.ScreenRect.Height - 200),
                null, Color.White, 0, Vector2.Zero,
                SpriteEffects.None, 0.0000000001f);
        }

        /// <summary>
        /// Clears the reference once the pop-up disposes itself, which unblocks navigation in
        /// UpdateWork.
        /// </summary>
        void recordPopUp_Disposed(object sender, EventArgs e)
        {
            recordPopUp = null;
        }
    }
}
