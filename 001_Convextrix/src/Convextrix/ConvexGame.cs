/*Using References
 */

using System.Collections.Generic;
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

using GarsaNor;

namespace Convextrix
{
    /// <summary>
    /// Base Game Mode
    /// </summary>
    public class ConvexGame : DrawableGameComponent
    {
        #region Variables
        /////////////////////////Base Parameters///////////////////////////
        //Gameplay
        bool paused = false;
        /// <summary>
        /// Pause menu cursor: 0 to 3 select Return, Instructions, Main Menu and Quit, matching the
        /// rows drawn in Draw; 4 means the instructions page is showing, where Up/Down and A are
        /// ignored and B goes back to 1.
        /// </summary>
        int pauseSelection = 0;

        /// <summary>
        /// Running total; CreateBreak keeps it between 0 and 999999999999, twelve digits to match
        /// the PadLeft(12) used when drawing it.
        /// </summary>
        long score = 0;
        /// <summary>
        /// Number of chained breaks in the current cascade; it is the exponent of the 20^combo
        /// bonus in CreateBreak and drops back to 0 whenever a break does not lead to another one.
        /// </summary>
        int combo = 0;

        /// <summary>
        /// Counts level-ups; it is only incremented.
        /// </summary>
        int levelCurrent = 0;
        /// <summary>
        /// Broken blocks needed to fill the progress bar; 60 equals breakRequirement * 3 + 51 for
        /// the starting requirement of 3, the same formula applied on each level-up.
        /// </summary>
        int levelGoal = 60;

        /// <summary>
        /// Minimum size of a same-valued connected group for TestForBreak to break it; it also sets
        /// the score multiplier 20^(breakRequirement - 2) and grows by one on each level-up.
        /// </summary>
        public int breakRequirement = 3;

        /// <summary>
        /// "play" while blocks fall; LoseGame switches it to "lose", which stops grid updates and
        /// hands the rest of Update and Draw over to resultScreen.
        /// </summary>
        string gameState = "play";
        /// <summary>
        /// Columns is the outer list and Rows the inner array length; Rows reads column 0 only, so
        /// every column is taken to be the same length, as the constructor builds them.
        /// </summary>
        public int Columns { get { return grid.Count; } }
        public int Rows { get { return grid[0].Length; } }

        //Columns are X components, Rows are Y components
        List<int[]> grid;
        /// <summary>
        /// Per-cell bit mask of equal neighbours, written by CheckSurroundings: 2 left, 4 right, 8
        /// above (row - 1), 16 below (row + 1); Draw reads it to choose connector sprites.
        /// </summary>
        List<int[]> gridConnections;
        /// <summary>
        /// Drawn position of each block in unscaled board space; Update eases it toward the cell's
        /// slot so placed and falling blocks slide instead of jumping.
        /// </summary>
        List<Vector2[]> gridVec;

        /// <summary>
        /// Values of the blocks broken during the current level, one entry per block, used to
        /// colour the progress bar segments.
        /// </summary>
        List<int> brokenProgress = new List<int>();

        /// <summary>
        /// Cells already reached during one TestForBreak scan, as "col-row" keys; AppendStringList
        /// treats it as a visited set so each group is flood-filled once.
        /// </summary>
        List<string> checkList = new List<string>();
        /// <summary>
        /// Cells of the group currently being flood-filled.
        /// </summary>
        List<string> tempBreakList = new List<string>();
        /// <summary>
        /// All cells from groups large enough to break; CreateBreak consumes it when breakDelay
        /// ends.
        /// </summary>
        List<string> realBreakList = new List<string>();

        /// <summary>
        /// Maps every "col-row" key back to its column and row, so CreateBreak can turn the string
        /// lists into grid indices.
        /// </summary>
        Dictionary<string, int[]> stringDictionary = new Dictionary<string, int[]>();

        /// <summary>
        /// Delay between finding a break and applying it; while it runs the dropper is frozen, and
        /// its EndEvent calls CreateBreak.
        /// </summary>
        METimer breakDelay;

        /// <summary>
        /// Top-left corner of the board in unscaled space, chosen so the scaled board sits at the
        /// centre of the screen.
        /// </summary>
        Vector2 startPoint;
        Dropper dropper;
        BreakEffectList breakEffect = new BreakEffectList();

        /// <summary>
        /// Null until LoseGame creates it; while it exists pausing is disabled.
        /// </summary>
        ResultScreen resultScreen;

        //Graphics
        Vector2 progressBarPos = new Vector2(80, 640) + new Vector2(24.5f, 20);
        /// <summary>
        /// Pop-ups created by this component that are still tracked, so pausing can freeze them and
        /// disposal can remove them.
        /// </summary>
        private List<PopUpMessage> listPopUpMessage = new List<PopUpMessage>();

        /// <summary>
        /// True while a QuestionBox is open; Update then skips UpdateReal so only the box reacts to
        /// input.
        /// </summary>
        private bool qBoxPresent = false;

        /// <summary>
        /// Scaling applied to everything drawn in board space, so the larger board dimension fills
        /// 500 pixels.
        /// </summary>
        public Matrix drawMatrix;
        float scale;

        /// <summary>
        /// Set when the countdown's last number finishes; the dropper is not updated before that.
        /// </summary>
        private bool gameStart = false;

        /// <summary>
        /// Raised at the end of Dispose; the constructor attaches ErasePopUps to it.
        /// </summary>
        public event EventHandler Disposed;
        #endregion

        #region Constructors
        /// <summary>
        /// layout is indexed [row][column] and is transposed into grid[column][row]; layout must
        /// have at least one row, and every row must be at least as long as layout[0].
        /// </summary>
        public ConvexGame(Game game, int[][] layout)
            : base(game)
        {
            gameStart = false;

            //Begin the game w/ a count-down
            PopUpMessage p = new PopUpMessage(GameRoot.convexFont, "3",//message
                                                 new Vector4(GameRoot.ScreenCenter.X, GameRoot.ScreenCenter.Y + 100,
                                                 GameRoot.ScreenCenter.X, GameRoot.ScreenCenter.Y),//location
                                                 2.0f, Matrix.Identity, game);//duration and drawmatrix
            // Each countdown pop-up calls BeginningCountdown when it is disposed, which posts the
            // next number.
            game.Components.Add(p);
            //scroll up into the game
            p.Disposed += new EventHandler(BeginningCountdown);
            listPopUpMessage.Add(p);
            p.DrawOrder = p.DrawOrder + 1;


            // The 0.25 second length matches the value set again before each restart in
            // PlaceBlocks and CreateBreak.
            breakDelay = new METimer(0.25f, 0, game);
            breakDelay.EndEvent += CreateBreak;

            grid = new List<int[]>();
            gridVec = new List<Vector2[]>();
            gridConnections = new List<int[]>();

            for (int i = 0; i < layout[0].Length; i++)
            {
                grid.Add(new int[layout.Length]);
                gridVec.Add(new Vector2[layout.Length]);
                gridConnections.Add(new int[layout.Length]);

                for (int j = 0; j < grid[i].Length; j++)
                {
                    gridConnections[i][j] = 0;

                    grid[i][j] = layout[j][i];
                    // Filled cells start at a drawn position without startPoint, so during the
                    // first play frames Update slides them into their slots; empty cells keep
                    // Vector2.Zero.
                    if (grid[i][j] > 0)
                        gridVec[i][j] = new Vector2(i * 50, j * 50);

                    // Each (i, j) pair is visited once, so Add never meets a duplicate key here.
                    stringDictionary.Add(i.ToString() + "-" + j.ToString(), new int[] { i, j });
                }
            }

            // Example: 8 columns by 12 rows gives 500 / (12 * 50) ≈ 0.83, so the 12-row side spans
            // 500 pixels.
            scale = 500.0f / (Math.Max((float)grid.Count, (float)grid[0].Length) * 50.0f);
            drawMatrix = Matrix.CreateScale(scale);

            // The screen centre is divided by scale to bring it into board space, then half the
            // board's size (25 per cell) is subtracted; for 8 by 12 that is 200 across and 300
            // down, so after drawMatrix the board is centred.
            startPoint = new Vector2(1 / scale * GameRoot.ScreenCenter.X - grid.Count * 25, 1 / scale * GameRoot.ScreenCenter.Y - grid[0].Length * 25);
            dropper = new Dropper(this);

            this.Disposed += ErasePopUps;
        }

        /// <summary>
        /// Unhooks BeginningCountdown before disposing each pop-up so disposal cannot post another
        /// countdown number; it walks backward because entries are removed as it goes.
        /// </summary>
        private void ErasePopUps(object sender, EventArgs e)
        {
            for (int i = listPopUpMessage.Count - 1; i >= 0; i--)
            {
                listPopUpMessage[i].Disposed -= BeginningCountdown;
                listPopUpMessage[i].Dispose();
                Game.Components.Remove(listPopUpMessage[i]);
                listPopUpMessage.Remove(listPopUpMessage[i]);
            }
        }

        /// <summary>
        /// The chain runs 3, 2, 1, then "E N G A G E". When the "1" pop-up ends, gameStart is set,
        /// 1000 sparks burst near the board centre and the final message appears with no handler
        /// attached, so the chain stops. Any other message is parsed and followed by a pop-up
        /// showing one less.
        /// </summary>
        public void BeginningCountdown(object sender, EventArgs e)
        {
            if (sender is PopUpMessage)
            {
                // The finished pop-up is dropped from the tracked list before its successor is
                // added.
                listPopUpMessage.Remove((PopUpMessage)sender);
                if (((PopUpMessage)sender).Message == "1")
                {
                    gameStart = true;
                    PopUpMessage p = new PopUpMessage(GameRoot.convexFont, "E N G A G E",//message
                                             new Vector4(GameRoot.ScreenCenter.X, GameRoot.ScreenCenter.Y,
                                             GameRoot.ScreenCenter.X, GameRoot.ScreenCenter.Y),//location
                                             2.0f, Matrix.Identity, this.Game);//duration and drawmatrix
                    for (int i = 0; i < 1000; i++)
                    {
                        breakEffect.addEffect(new BreakEffectSpark(GameRoot.Random.RandInt(1, 6), startPoint - new Vector2(25) * scale + new Vector2(Columns * 25, Rows * 25)));
                    }
                    GameRoot.SFX_LEVEL_UP.Play(1f, -0.5f, 0);
                    Game.Components.Add(p);
                    listPopUpMessage.Add(p);
                }
                else
                {
                    // Only countdown pop-ups are subscribed to this handler, so the message here
                    // is a number.
                    int integerValue = int.Parse(((PopUpMessage)sender).Message);

                    string newValue = (integerValue - 1).ToString();
                    PopUpMessage p = new PopUpMessage(GameRoot.convexFont, newValue,//message
                                             new Vector4(GameRoot.ScreenCenter.X, GameRoot.ScreenCenter.Y + 100,
                                             GameRoot.ScreenCenter.X, GameRoot.ScreenCenter.Y),//location
                                             2.0f, Matrix.Identity, this.Game);//duration and drawmatrix
                    Game.Components.Add(p);
                    listPopUpMessage.Add(p);
                    p.Disposed += BeginningCountdown;
                }
            }
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// base.Dispose runs first; the event then lets ErasePopUps remove the pop-ups still in the
        /// game.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (Disposed != null)
                Disposed(this, EventArgs.Empty);
        }
        #endregion


        #region Updating and Input
        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // While the platform guide overlay is visible, no game logic or input runs.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }


            if (!qBoxPresent)
                UpdateReal(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// ChoiceEvent handler of the main-menu box: choice 0 removes and disposes both this game
        /// and the box and returns to the menu; any other choice closes the box and gives input
        /// back to the pause menu, which stays open.
        /// </summary>
        private void ReturnToMainMenu(object sender, int choiceID)
        {
            if (choiceID == 0)
            {
                GameRoot.SFX_LEVEL_SELECT.Play();
                Game.Components.Remove(this);
                ((GameRoot)Game).ReturnToMainMenu();
                ((GameComponent)sender).Dispose();
                this.Dispose();
            }
            else if (sender is QuestionBox)
            {
                QuestionBox box = sender as QuestionBox;
                Game.Components.Remove(box);
                box.Dispose();

                qBoxPresent = false;
            }
        }

        /// <summary>
        /// Same pattern for the quit box: choice 0 exits the game and any other choice just closes
        /// the box.
        /// </summary>
        private void ExitDecision(object sender, int choiceID)
        {
            if (choiceID == 0)
            {
                Game.Exit();
            }
            else if (sender is QuestionBox)
            {
                QuestionBox box = sender as QuestionBox;
                Game.Components.Remove(box);
                box.Dispose();

                qBoxPresent = false;
            }
        }

        /// <summary>
        /// Runs each frame while no box is open. The input readers are updated first, even when
        /// paused, so the press checks below see this frame's state. Then Start/Enter toggles
        /// pause, and either the play or result-screen logic runs, or the pause menu handles
        /// navigation.
        /// </summary>
        public void UpdateReal(GameTime gameTime)
        {
            dropper.ControllerInput.Update(gameTime);
            dropper.KeyboardInput.Update(gameTime);

            if (dropper.ControllerInput.CheckGamePadPress(Buttons.Start) ||
                dropper.KeyboardInput.CheckKeyPress(Keys.Enter))
            {
                // After a loss the result screen uses Start itself, so it cannot pause the game.
                if (resultScreen == null)
                {
                    paused = !paused;
                    pauseSelection = 0;
                    if (!paused)
                        GameRoot.SFX_RESUME.Play();
                    else
                        GameRoot.SFX_PAUSE.Play();

                    // Pop-ups follow the pause flag so their timers and motion stop with the game.
                    for (int i = 0; i < listPopUpMessage.Count; i++)
                    {
                        listPopUpMessage[i].paused = paused;
                    }
                }
            }

            if (!paused)
            {
                if (gameState == "play")
                {
                    breakDelay.updateTimer(gameTime);

                    // The dropper waits while a break is pending and until the countdown is over.
                    if (!breakDelay.IsRunning && gameStart)
                        dropper.Update(gameTime);

                    for (int i = 0; i < grid.Count; i++)
                    {
                        for (int j = 0; j < grid[i].Length; j++)
                        {
                            Vector2 movePos = new Vector2(i * 50, j * 50) + startPoint;
                            // Each frame the drawn position covers 10% of the remaining distance
                            // to its slot: 100 pixels away becomes 90, then 81, and so on. Empty
                            // cells are skipped.
                            if (grid[i][j] >= 1 && gridVec[i][j] != movePos)
                                gridVec[i][j] = gridVec[i][j] * 0.9f + movePos * 0.1f;
                        }
                    }
                }
                else if (resultScreen != null)
                {
                    resultScreen.Update(gameTime);
                    // Input is only accepted once the result screen reaches phase 2.
                    if (resultScreen.CurrentPhase >= 2 && (dropper.ControllerInput.CheckGamePadPress(Buttons.Start)
                                                       || dropper.ControllerInput.CheckGamePadPress(Buttons.A)
                                                       || dropper.KeyboardInput.CheckKeyPress(Keys.A)))
                    {
                        Game.Components.Remove(this);
                        ConvexMenu c = ((GameRoot)Game).convexMenu;

                        // The level's stored score and grade are replaced only by a strictly
                        // higher score, and createNewRecord is set for the menu to read.
                        if (resultScreen.RealScore > c.levels[c.currentHighlight].score)
                        {
                            c.levels[c.currentHighlight].score = resultScreen.RealScore;
                            c.levels[c.currentHighlight].grade = resultScreen.Grade;
                            c.createNewRecord = true;
                        }
                        ((GameRoot)Game).ReturnToMainMenu();
                        this.Dispose();
                    }
                }
            }
            else
            {
                //If not in instructions, choose a menu item to select
                if (pauseSelection < 4)
                {
                    // Up and Down step through the four items via MEMath.Loop with bounds 0 and 3,
                    // and only outside the instructions page.
                    if ((dropper.ControllerInput.CheckGamePadPress(Buttons.DPadDown) || dropper.KeyboardInput.CheckKeyPress(Keys.Down)))
                    {
                        pauseSelection = MEMath.Loop(pauseSelection + 1, 0, 3);
                        GameRoot.SFX_LEVEL_SWAP.Play();
                    }
                    if ((dropper.ControllerInput.CheckGamePadPress(Buttons.DPadUp) || dropper.KeyboardInput.CheckKeyPress(Keys.Up)))
                    {
                        pauseSelection = MEMath.Loop(pauseSelection - 1, 0, 3);
                        GameRoot.SFX_LEVEL_SWAP.Play();
                    }
                }
                if ((dropper.ControllerInput.CheckGamePadPress(Buttons.B) || dropper.KeyboardInput.CheckKeyPress(Keys.B)))
                {
                    GameRoot.SFX_RESUME.Play();
                    // B on the instructions page returns to the menu with Instructions
                    // highlighted; anywhere else it resumes play.
                    if (pauseSelection == 4)
                    {
                        pauseSelection = 1;
                    }
                    else
                    {
                        paused = !paused;
                        pauseSelection = 0;
                        for (int i = 0; i < listPopUpMessage.Count; i++)
                        {
                            listPopUpMessage[i].paused = paused;
                        }
                    }
                }
                //if a menu item selected
                if ((dropper.ControllerInput.CheckGamePadPress(Buttons.A) || dropper.KeyboardInput.CheckKeyPress(Keys.A)))
                {
                    // Selection 4 has no case, so A does nothing on the instructions page.
                    switch (pauseSelection)
                    {
                        case 0:
                            paused = !paused;
                            pauseSelection = 0;
                            GameRoot.SFX_RESUME.Play();

                            for (int i = 0; i < listPopUpMessage.Count; i++)
                            {
                                listPopUpMessage[i].paused = paused;
                            }
                            break;
                        case 1:
                            GameRoot.SFX_PAUSE.Play();
                            pauseSelection = 4;
                            break;
                        case 2:
                            GameRoot.SFX_LEVEL_SELECT.Play();
                            // Opening a box sets qBoxPresent, which halts UpdateReal until the
                            // box's ChoiceEvent handler clears it.
                            QuestionBox box = new MainMenuBox(Game, dropper.ControllerInput, dropper.KeyboardInput);
                            Game.Components.Add(box);
                            qBoxPresent = true;
                            box.ChoiceEvent += ReturnToMainMenu;
                            break;
                        case 3:
                            GameRoot.SFX_LEVEL_SELECT.Play();
                            QuestionBox box1 = new QuestionBox(Game, dropper.ControllerInput, dropper.KeyboardInput);
                            Game.Components.Add(box1);
                            qBoxPresent = true;
                            box1.ChoiceEvent += ExitDecision;
                            break;


                    }
                }
            }


        }
        #endregion

        #region Game Logic
        /// <summary>
        /// EndEvent handler of breakDelay; realBreakList holds the cells found by the TestForBreak
        /// call that started the timer. It scores the break, spawns effects, advances level
        /// progress and empties the cells, then applies gravity and looks for a chained break.
        /// </summary>
        public void CreateBreak(object sender)
        {
            GameRoot.SFX_EXPLOSION.Play();
            bool recalc = false;
            // Points are the cell count times 20^(breakRequirement - 2) plus 20^combo. Example: 3
            // cells with requirement 3 and combo 0 give 3 * 20 + 1 = 61; the same break at combo 2
            // gives 60 + 400 = 460.
            long breakScore = realBreakList.Count * (long)Math.Pow(20, breakRequirement - 2) + (long)Math.Pow(20, combo);
            score += breakScore;
            score = Math.Abs(score);
            score = Math.Min(score, 999999999999);

            int avgCount = 0;
            Vector2 avgVec = Vector2.Zero;

            foreach (string s in realBreakList)
            {
                // Positions are in board space, the same space the effect list and drawMatrix
                // pop-ups use.
                Vector2 drawVec = new Vector2(stringDictionary[s][0] * 50, stringDictionary[s][1] * 50) + startPoint;
                avgCount++;
                avgVec += drawVec;

                breakEffect.addEffect(new BreakEffectElement(grid[stringDictionary[s][0]][stringDictionary[s][1]], drawVec));
                for (int i = 0; i < 100; i++)
                {
                    breakEffect.addEffect(new BreakEffectSpark(grid[stringDictionary[s][0]][stringDictionary[s][1]], drawVec));
                }
                // Each broken cell fills one progress slot; when a cell arrives with the bar
                // already holding levelGoal entries, the bar is cleared instead, the requirement
                // rises by one and the goal becomes requirement * 3 + 51, e.g. 4 * 3 + 51 = 63.
                if (brokenProgress.Count < levelGoal)
                {
                    brokenProgress.Add(grid[stringDictionary[s][0]][stringDictionary[s][1]]);
                }
                else
                {
                    brokenProgress.Clear();
                    levelCurrent++;
                    breakRequirement++;
                    levelGoal = breakRequirement * 3 + 51;
                    PopUpMessage p = new PopUpMessage(GameRoot.convexFont, "V I C I S S I T U D E",//message
                                         new Vector4(GameRoot.ScreenCenter.X, GameRoot.ScreenCenter.Y + 50,
                                         GameRoot.ScreenCenter.X, GameRoot.ScreenCenter.Y - 50),//location
                                         2.0f, Matrix.Identity, this.Game);//duration and drawmatrix
                    listPopUpMessage.Add(p);
                    Game.Components.Add(p);
                    GameRoot.SFX_LEVEL_UP.Play(1f, 0.5f, 0);
                }

                // The cell is emptied only after its value has been used for effects and progress.
                grid[stringDictionary[s][0]][stringDictionary[s][1]] = 0;
            }
            // avgVec becomes the average of the broken cells' top-left corners; adding 25 moves it
            // to the middle of a 50-pixel cell horizontally.
            avgVec /= avgCount;
            avgVec.X += 25;

            PopUpMessage pcombo;

            // This uses the combo value from before this break's chain check, so the first break
            // of a chain shows no combo message.
            if (combo > 0)
            {
                pcombo = new PopUpMessage(((GameRoot)Game).ScoreFont, combo.ToString() + " Break Combo!",//message
                                         new Vector4(avgVec.X, avgVec.Y - 25 * (1 / scale),
                                         avgVec.X, avgVec.Y - 125 * (1 / scale)),//location
                                         2.0f, drawMatrix, this.Game);//duration and drawmatrix
                listPopUpMessage.Add(pcombo);
                Game.Components.Add(pcombo);
                pcombo.LocalScale = new Vector2(scale);

            }

            // TestForFloating runs first so blocks have fallen before the grid is scanned again;
            // because of the &&, a new break is only looked for when something actually fell. A
            // new break restarts the timer and raises the combo; otherwise the combo goes back to
            // 0.
            if (TestForFloating() && TestForBreak())
            {
                recalc = true;
                breakDelay.Length = 0.25f;
                breakDelay.Reset(true);
                combo++;
            }
            if (!recalc)
            {
                combo = 0;
            }
            // Score pop-ups are drawn through drawMatrix, so their positions are in board space
            // and their scale is set to match.
            PopUpMessage p2 = new PopUpMessage(((GameRoot)Game).ScoreFont, "+ " + breakScore.ToString(),//message
                                     new Vector4(avgVec.X, avgVec.Y,
                                     avgVec.X, avgVec.Y - 100 * (1 / scale)),//location
                                     2.0f, drawMatrix, this.Game);//duration and drawmatrix
            listPopUpMessage.Add(p2);
            Game.Components.Add(p2);
            p2.LocalScale = new Vector2(scale);



        }
        #endregion
        #region Draw
        /// <summary>
        /// Draws in two batches: the board and break effects through drawMatrix, then the
        /// screen-space interface (next set, score, progress bar, and the dropper or results). When
        /// paused, a third batch puts the pause menu on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            GameRoot g = Game as GameRoot;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, drawMatrix);

            // Width of one progress segment, so levelGoal segments span 811 pixels; at a goal of
            // 60 each is about 13.5 pixels.
            float progWidth = 811f / levelGoal;

            for (int i = 0; i < grid.Count; i++)
            {
                for (int j = 0; j < grid[i].Length; j++)
                {
                    #region Draw Blocks
                    // Every cell gets the background tile at its fixed slot, empty or not; blocks
                    // are drawn at their eased gridVec position instead.
                    Vector2 drawPos = new Vector2(i * 50, j * 50) + startPoint;

                    spriteBatch.Draw(g.GetPieceTexture(0), drawPos, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.001f);

                    int connectorMask;

                    if (grid[i][j] > 0)
                    {
                        // Block values start at 1 and index BlockColor from 0.
                        spriteBatch.Draw(g.GetPieceTexture(Math.Max(1, grid[i][j])), gridVec[i][j], null, GameRoot.BlockColor[grid[i][j] - 1], 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.8f);

                        // Connector bits are taken off from the largest down: 16 and 8 (vertical
                        // neighbours) use connectorRect[1], 4 and 2 (horizontal) use
                        // connectorRect[0]. Example: mask 6 fails the 16 and 8 tests, draws
                        // ConnectorTex[1] for 4, leaves 2, then draws ConnectorTex[0]. The source
                        // rectangle is picked at random on every frame.
                        connectorMask = gridConnections[i][j];

                        if (connectorMask - 16 >= 0)
                        {
                            // Depth 0.79 places the connector just in front of the block's 0.8
                            // under back-to-front sorting.
                            spriteBatch.Draw(g.ConnectorTex[3], gridVec[i][j], GameRoot.connectorRect[1][GameRoot.Random.RandInt(0, 8)], Color.Lerp(Color.TransparentWhite, GameRoot.BlockColor[grid[i][j] - 1], 0.76f), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.79f);
                            connectorMask -= 16;
                        }
                        if (connectorMask - 8 >= 0)
                        {
                            spriteBatch.Draw(g.ConnectorTex[2], gridVec[i][j], GameRoot.connectorRect[1][GameRoot.Random.RandInt(0, 8)], Color.Lerp(Color.TransparentWhite, GameRoot.BlockColor[grid[i][j] - 1], 0.76f), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.79f);
                            connectorMask -= 8;
                        }
                        if (connectorMask - 4 >= 0)
                        {
                            spriteBatch.Draw(g.ConnectorTex[1], gridVec[i][j], GameRoot.connectorRect[0][GameRoot.Random.RandInt(0, 8)], Color.Lerp(Color.TransparentWhite, GameRoot.BlockColor[grid[i][j] - 1], 0.76f), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.79f);
                            connectorMask -= 4;
                        }
                        if (connectorMask - 2 >= 0)
                        {
                            spriteBatch.Draw(g.ConnectorTex[0], gridVec[i][j], GameRoot.connectorRect[0][GameRoot.Random.RandInt(0, 8)], Color.Lerp(Color.TransparentWhite, GameRoot.BlockColor[grid[i][j] - 1], 0.76f), 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.79f);
                            connectorMask -= 2;
                        }

                    }
                    #endregion
                }
            }

            // Effects are drawn inside the scaled batch, so their positions are in board space.
            breakEffect.draw(gameTime, spriteBatch, g, ref drawMatrix);
            spriteBatch.End();

            // This batch has no matrix, so the positions below are screen pixels.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            for (int i = 0; i < dropper.NextSet.Length; i++)
            {
                spriteBatch.Draw(g.GetPieceTexture(dropper.NextSet[i]), new Vector2(75 + 50 * i, 150), null, GameRoot.BlockColor[dropper.NextSet[i] - 1], 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }
            spriteBatch.DrawString(GameRoot.convexFont, "N E X T", new Vector2(75, 220), Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(GameRoot.convexFont, "S C O R E", new Vector2(800, 220), Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            // The score is zero-padded to twelve characters, the most the cap in CreateBreak
            // allows.
            spriteBatch.DrawString(g.ScoreFont, score.ToString().PadLeft(12, GameRoot.CharZero), new Vector2(800, 164), Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            for (int i = 0; i < brokenProgress.Count; i++)
            {
                // One segment per broken block, in that block's colour, stretched horizontally to
                // progWidth.
                spriteBatch.Draw(g.ProgessFill, progressBarPos + new Vector2(i * progWidth + 2, 0), null, GameRoot.BlockColor[brokenProgress[i] - 1], 0f, Vector2.Zero, new Vector2(progWidth, 1f), SpriteEffects.None, 1f);
            }
            spriteBatch.Draw(g.ProgressBar, progressBarPos, null, Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.1f);
            MEDraw.DrawString(spriteBatch, GameRoot.convexFont, breakRequirement.ToString(), new Vector2(918, 630), new Vector2(1.5f), 0f, Vector2.One, Color.White, 0.0f, SpriteEffects.None);
            // After a loss the result screen takes the dropper's place.
            if (gameState != "lose")
                dropper.Draw(ref g, ref spriteBatch, ref startPoint, gameTime);
            else
                resultScreen.Draw(gameTime, ref g, ref spriteBatch);
            if (paused)
            {
                // The batch is restarted so the overlay and menu draw after everything already
                // queued.
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                //Cover screen in faded color.
                spriteBatch.Draw(g.PixelTexure, new Rectangle(100, 100, 824, 568), null, new Color(0, 0, 0, 0.75f), 0f, Vector2.Zero, SpriteEffects.None, 0.1f);

                //Draw menu border.
                MEDraw.DrawRect(spriteBatch, g.PixelTexure, new Rectangle(100, 107, 824, 568), Color.White, 0f, true, 14f);

                Vector2 measured = GameRoot.convexFont.MeasureString("P A U S E D");
                spriteBatch.DrawString(GameRoot.convexFont, "P A U S E D", new Vector2(GameRoot.ScreenCenter.X, 175), Color.White, 0f, measured * 0.5f, 0.8f, SpriteEffects.None, 0f);
                measured = GameRoot.convexFont.MeasureString("R E T U R N");
                spriteBatch.DrawString(GameRoot.convexFont, "R E T U R N", new Vector2(GameRoot.ScreenCenter.X, 325), Color.White, 0f, measured * 0.5f, 0.8f, SpriteEffects.None, 0f);
                measured = GameRoot.convexFont.MeasureString("I N S T R U C T I O N S");
                spriteBatch.DrawString(GameRoot.convexFont, "I N S T R U C T I O N S", new Vector2(GameRoot.ScreenCenter.X, 400), Color.White, 0f, measured * 0.5f, 0.8f, SpriteEffects.None, 0f);
                measured = GameRoot.convexFont.MeasureString("M A I N   M E N U");
                spriteBatch.DrawString(GameRoot.convexFont, "M A I N   M E N U", new Vector2(GameRoot.ScreenCenter.X, 475), Color.White, 0f, measured * 0.5f, 0.8f, SpriteEffects.None, 0f);
                measured = GameRoot.convexFont.MeasureString("Q U I T");
                spriteBatch.DrawString(GameRoot.convexFont, "Q U I T", new Vector2(GameRoot.ScreenCenter.X, 550), Color.White, 0f, measured * 0.5f, 0.8f, SpriteEffects.None, 0f);
                measured = ((GameRoot)Game).DebugFont.MeasureString("\"A\" To Select    \"B\" / \"Start\" To Resume Play");
                spriteBatch.DrawString(((GameRoot)Game).DebugFont, "\"A\" To Select    \"B\" / \"Start\" To Resume Play", new Vector2(GameRoot.ScreenCenter.X, 625), Color.White, 0f, measured * 0.5f, 1f, SpriteEffects.None, 0f);

                //Determine Length of highlighted string for parentheses placement
                switch (pauseSelection)
                {
                    case 0:
                        measured = GameRoot.convexFont.MeasureString("R E T U R N");
                        break;
                    case 1:
                        measured = GameRoot.convexFont.MeasureString("I N S T R U C T I O N S");
                        break;
                    case 2:
                        measured = GameRoot.convexFont.MeasureString("M A I N   M E N U");
                        break;
                    case 3:
                        measured = GameRoot.convexFont.MeasureString("Q U I T");
                        break;
                    // The instructions page hides the plates: with measured at -5000, the left
                    // plate lands 2440 pixels right of centre and the right one 2490 left of it,
                    // both off-screen.
                    case 4:
                        ConvexMenu.DrawInstructions(spriteBatch, g);
                        measured = new Vector2(-5000);
                        break;
                }

                //Draw Highlight plates around selection option
                spriteBatch.Draw(g.GetPieceTexture(4), new Vector2(GameRoot.ScreenCenter.X - measured.X * 0.5f - 60, pauseSelection * 75 + 325 - 25), GameRoot.BlockColor[3]);
                // Both plates sit at y = pauseSelection * 75 + 300, 25 above each item's text
                // centre at 325, 400, 475 and 550; the left one is 60 pixels before the measured
                // text and this one 10 after it.
                spriteBatch.Draw(g.GetPieceTexture(4), new Vector2(GameRoot.ScreenCenter.X + measured.X * 0.5f + 10, pauseSelection * 75 + 325 - 25), GameRoot.BlockColor[3]);

            }


            spriteBatch.End();


            base.Draw(gameTime);
        }
        #endregion

        #region Utility
        /// <summary>
        /// Horizontal values 1 or 3 write blocks[0..2] across columns currentCol - 1 to currentCol
        /// + 1; any other value writes them down the column into rows currentRow - 2 to currentRow.
        /// A target cell that is not empty or lies outside the grid marks the placement invalid,
        /// but the other cells are still written. A valid placement applies gravity and starts
        /// breakDelay if a group breaks; an invalid one ends the game.
        /// </summary>
        public void PlaceBlocks(int[] blocks, int currentRow, int currentCol, int horizontal)
        {
            bool validPlace = true;
            if (horizontal == 1 || horizontal == 3)
            {
                if (IsEmpty(currentCol - 1, currentRow))
                {
                    grid[currentCol - 1][currentRow] = blocks[0];
                    // SnapGridVec puts the drawn position straight on the slot and plays the drop
                    // sound, once per placed cell.
                    SnapGridVec(currentCol - 1, currentRow);
                }
                else
                {
                    validPlace = false;
                }

                if (IsEmpty(currentCol, currentRow))
                {
                    grid[currentCol][currentRow] = blocks[1];
                    SnapGridVec(currentCol, currentRow);
                }
                else
                {
                    validPlace = false;
                }

                if (IsEmpty(currentCol + 1, currentRow))
                {
                    grid[currentCol + 1][currentRow] = blocks[2];
                    SnapGridVec(currentCol + 1, currentRow);
                }
                else
                {
                    validPlace = false;
                }
            }
            else
            {
                if (IsEmpty(currentCol, currentRow - 2))
                {
                    grid[currentCol][currentRow - 2] = blocks[0];
                    SnapGridVec(currentCol, currentRow - 2);
                }
                else
                {
                    validPlace = false;
                }
                if (IsEmpty(currentCol, currentRow - 1))
                {
                    grid[currentCol][currentRow - 1] = blocks[1];
                    SnapGridVec(currentCol, currentRow - 1);
                }
                else
                {
                    validPlace = false;
                }
                if (IsEmpty(currentCol, currentRow))
                {
                    grid[currentCol][currentRow] = blocks[2];
                    SnapGridVec(currentCol, currentRow);
                }
                else
                {
                    validPlace = false;
                }

            }

            if (validPlace)//BLOCKS PLACED
            {
                // Gravity runs before the break scan so fallen pieces are matched in their final
                // cells.
                TestForFloating();
                if (TestForBreak())
                {
                    breakDelay.Length = 0.25f;
                    breakDelay.Reset(true);
                }
            }
            else//UNABLE TO PLACE BLOCKS, GAME LOST
            {
                LoseGame();
            }

        }

        /// <summary>
        /// Turns the board into effects: sparks at the dropper, an element for each piece of the
        /// current set laid in a row around its column, and one for each cell above 1, which is
        /// emptied; cells holding 1 stay. The result screen is created from the final score.
        /// </summary>
        private void LoseGame()
        {
            gameState = "lose";
            GameRoot.SFX_LOSE.Play(1f, -0.5f, 0);
            for (int i = 0; i < 1000; i++)
            {
                breakEffect.addEffect(new BreakEffectSpark(GameRoot.Random.RandInt(1, 6), startPoint + dropper.ColRow * 50));
            }
            for (int i = 0; i < dropper.CurrentSet.Length; i++)
            {
                breakEffect.addEffect(new BreakEffectElement(dropper.CurrentSet[i], startPoint + new Vector2((-1 + (i + dropper.ColRow.X)) * 50, dropper.ColRow.Y * 50)));
            }

            for (int i = 0; i < grid.Count; i++)
            {
                for (int j = 0; j < grid[i].Length; j++)
                {
                    if (grid[i][j] > 1)
                    {
                        breakEffect.addEffect(new BreakEffectElement(grid[i][j], startPoint + new Vector2(i * 50, j * 50)));
                        grid[i][j] = 0;
                    }
                }
            }

            resultScreen = new ResultScreen(score);
        }

        /// <summary>
        /// Returns true only when the key was new and has just been added, so callers read it as
        /// "not visited yet". IndexOf is a linear search over the list.
        /// </summary>
        public bool AppendStringList(int col, int row, List<string> list)
        {
            string s = col.ToString() + "-" + row.ToString();

            if (list.IndexOf(s) == -1)
            {
                list.Add(s);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Flood-fills the same-valued group of each unvisited occupied cell; groups of at least
        /// breakRequirement cells go into realBreakList. Example: with requirement 3, a vertical
        /// run of three equal blocks breaks and a pair does not. As a side effect every reached
        /// cell's connector mask is rebuilt. Returns whether anything will break.
        /// </summary>
        public bool TestForBreak()
        {
            checkList.Clear();
            realBreakList.Clear();

            for (int i = 0; i < grid.Count; i++)
            {
                for (int j = 0; j < grid[i].Length; j++)
                {
                    if (IsOccupied(i, j) && AppendStringList(i, j, checkList))
                    {
                        tempBreakList.Clear();
                        AppendStringList(i, j, tempBreakList);
                        CheckSurroundings(i, j, 1);

                        if (tempBreakList.Count >= breakRequirement)
                        {
                            realBreakList.AddRange(tempBreakList);
                        }
                    }
                }
            }

            return (realBreakList.Count > 0);
        }

        /// <summary>
        /// Recursive depth-first step. A mask bit is added for each equal neighbour even if it was
        /// already visited, so masks show every link; recursion only enters neighbours checkList
        /// had not yet seen. The return value counts cells reached in this subtree: from one end of
        /// a three-cell line it is 1 + (1 + 1) = 3. TestForBreak uses tempBreakList.Count instead.
        /// Recursion depth can reach the group's size.
        /// </summary>
        public int CheckSurroundings(int col, int row, int currentMatches)
        {
            gridConnections[col][row] = 0;

            if (IsOccupied(col - 1, row) && grid[col][row] == grid[col - 1][row])
            {
                gridConnections[col][row] += 2;
                if (AppendStringList(col - 1, row, checkList))
                {
                    AppendStringList(col - 1, row, tempBreakList);
                    currentMatches += CheckSurroundings(col - 1, row, 1);
                }
            }
            if (IsOccupied(col + 1, row) && grid[col][row] == grid[col + 1][row])
            {
                gridConnections[col][row] += 4;
                if (AppendStringList(col + 1, row, checkList))
                {
                    AppendStringList(col + 1, row, tempBreakList);
                    currentMatches += CheckSurroundings(col + 1, row, 1);

                }
            }
            if (IsOccupied(col, row - 1) && grid[col][row] == grid[col][row - 1])
            {
                gridConnections[col][row] += 8;
                if (AppendStringList(col, row - 1, checkList))
                {
                    AppendStringList(col, row - 1, tempBreakList);
                    currentMatches += CheckSurroundings(col, row - 1, 1);

                }
            }
            if (IsOccupied(col, row + 1) && grid[col][row] == grid[col][row + 1])
            {
                gridConnections[col][row] += 16;
                if (AppendStringList(col, row + 1, checkList))
                {
                    AppendStringList(col, row + 1, tempBreakList);
                    currentMatches += CheckSurroundings(col, row + 1, 1);

                }
            }



            return currentMatches;
        }

        /// <summary>
        /// Returns -1 outside the grid, so IsEmpty and IsOccupied are both false there and the
        /// edges act as walls.
        /// </summary>
        public int GetSlot(int col, int row)
        {
            if (col >= 0 && col < grid.Count && row >= 0 && row < grid[col].Length)
                return grid[col][row];
            else
                return -1;
        }

        public void SnapGridVec(int col, int row)
        {
            GameRoot.SFX_DROP.Play();
            gridVec[col][row] = new Vector2(col * 50, row * 50) + startPoint;
        }

        public bool IsEmpty(int col, int row)
        {
            if (GetSlot(col, row) == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Only values above 1 count, so a cell holding 1 is neither empty nor occupied: it blocks
        /// placement and falling blocks but never matches.
        /// </summary>
        public bool IsOccupied(int col, int row)
        {
            if (GetSlot(col, row) > 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Pads to eight digits by prepending eight zeros and keeping the last eight characters:
        /// 1234 becomes "000000001234" and then "00001234"; a score longer than eight digits loses
        /// its leading digits.
        /// </summary>
        public string getScoreString()
        {
            string s = "00000000";
            int left = s.Length;
            s += score.ToString();
            s = s.Remove(0, s.Length - left);
            return s;
        }

        /// <summary>
        /// Gravity pass. Columns are scanned right to left and rows from the bottom (highest index)
        /// up, so lower blocks settle before those above them and a stack falls together. Each
        /// block above 1 moves down while the cell below is empty, and its drawn position is set to
        /// its old slot so Update animates the drop. Returns true if anything moved.
        /// </summary>
        public bool TestForFloating()
        {
            bool use = false;
            for (int i = grid.Count - 1; i >= 0; i--)
            {
                for (int j = grid[i].Length - 1; j >= 0; j--)
                {
                    if (grid[i][j] > 1)
                    {
                        for (int k = 1; IsEmpty(i, j + k); k++)
                        {
                            use = true;
                            // Each step copies the value one row down and clears the cell it left;
                            // k counts how far the block has fallen. Example: a block at row 2
                            // over empty rows 3 and 4 ends at row 4.
                            grid[i][j + k] = grid[i][j + k - 1];
                            gridVec[i][j + k] = new Vector2(i * 50, j * 50) + startPoint;
                            grid[i][j + k - 1] = 0;
                        }
                    }
                }
            }
            return use;
        }
    }
        #endregion
}
