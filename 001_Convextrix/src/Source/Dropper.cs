/*
 * Controls the falling set of three coloured blocks: it picks their colours, reads keyboard and
 * gamepad input, moves, swaps and rotates the set, steps it down on a looping timer and hands it
 * to the board when it lands. The constructor starts dropTimer, whose LoopEvent calls DropSet.
 * Update must run every frame: it handles input first and then advances that timer. currentCol and
 * currentRow locate the middle block, and horizontal decides whether the other two sit beside it
 * or above and below it. When DropSet finds no room, Reset places the set through
 * board.PlaceBlocks and moves nextSet into currentSet, while Draw eases each sprite towards its
 * grid cell.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GarsaNor;

namespace Convextrix
{
    public class Dropper
    {
        private MEInput keyInput, conInput;
        /// <summary>
        /// A zero in slot 0 means no next set has been chosen yet, which ChooseNewBlocks uses to
        /// detect its first call.
        /// </summary>
        private int[] nextSet = new int[3]; //New colors
        private int[] currentSet = new int[3]; //current colors
        /// <summary>
        /// Kept in the same order as currentSet, so swaps and rotations move these entries too and
        /// each sprite glides from where it was drawn.
        /// </summary>
        private Vector2[] currentSetPos = new Vector2[3];//Animated positions for drawing
        /// <summary>
        /// currentCol is the middle block's column, starting at 1 so a horizontal set covers
        /// columns 0 to 2; row -1 is above the board.
        /// </summary>
        private int currentCol = 1, currentRow = -1; //position
        /// <summary>
        /// Index 0 counts frames Left is held, 1 Right and 2 Down; a count above 15 makes Update
        /// repeat the action every frame.
        /// </summary>
        public int[] downTimer = new int[3]; //Counter for holding down a button
        /// <summary>
        /// Set to 1 when a rotation is refused, then multiplied by 0.9 each update, tinting the
        /// blocks towards white; after 10 updates it is about 0.35.
        /// </summary>
        private float flash = 0f;
        private ConvexGame board;
        public METimer dropTimer;//Timer for the running the dropping animation
        public float timerLength = 2f; //Setting the timer length when updating the timer. Smaller the faster.
        /// <summary>
        /// Per RotateBlocks and Draw, 1 and 3 lay the set along a row and 0 and 2 along a column.
        /// </summary>
        private int horizontal = 1; //Horizontal, going right, is the default value, 2 is vertical, 3 is horizontal flipped, 0 is vertical flipped.
        public int[] NextSet { get { return nextSet; } }
        public int[] CurrentSet { get { return currentSet; } }
        public Vector2 ColRow { get { return new Vector2(currentCol, currentRow); } }
        public MEInput ControllerInput { get { return conInput; } }
        public MEInput KeyboardInput { get { return keyInput; } }

        public Dropper(ConvexGame board)
        {
            // Runs before board is assigned; ChooseNewBlocks does not use board.
            ChooseNewBlocks();//Initalize both the next and current colors
            this.board = board;
            //Make the inputs.
            keyInput = new MEInput(board.Game, MEInputType.Keyboard);
            conInput = new MEInput(board.Game, MEInputType.GamePad, GameRoot.CURRENT_PLAYER_INDEX);
            dropTimer = new METimer(timerLength, -1, board.Game);//Making the timer
            dropTimer.LoopEvent += DropSet;
            dropTimer.Start();//Starting it.
        }

        /*
        |   Choose what the next blocks for the player are going to be.
        */
        private void ChooseNewBlocks() 
        {
            // Clears the held-Down count, so a player still holding Down must hold it past 15
            // frames again before the new set fast-drops.
            downTimer[2] = 0; 
            // Clone gives currentSet its own array; sharing nextSet's array would let the loop
            // below overwrite the current colours.
            if(nextSet[0] != 0)//Check if we have had a next set were we can switch the current and next sets
                currentSet = (int[])nextSet.Clone();//Copy the next set into the current set.
            //Assign new block values if we have to.
            for (int i = 0; i < currentSet.Length; i++)
            {
                //If the next set[i] is 0 then this is the first time set its value
                if(nextSet[i] == 0)
                    currentSet[i] = GameRoot.Random.RandInt(2, 6);
                // On the first call both arrays are filled here; later, only nextSet gets new
                // colours.
                nextSet[i] = GameRoot.Random.RandInt(2, 6);
            }
        }

        /// <summary>
        /// Called by dropTimer each time it loops, and this is the only place currentRow moves
        /// down.
        /// </summary>
        private void DropSet(object sender)
        {
            if(horizontal == 1 || horizontal == 3)
            {
                // A horizontal set needs all three cells under it empty to fall one row.
                if(board.IsEmpty(currentCol - 1,currentRow + 1) && board.IsEmpty(currentCol, currentRow + 1) && board.IsEmpty(currentCol + 1, currentRow + 1))
                    currentRow++;
                else
                    Reset();
            }
            else
            {
                // A vertical set covers rows currentRow - 1 to currentRow + 1, so only the cell
                // under the bottom block is tested.
                if(board.IsEmpty(currentCol, currentRow + 2))
                    currentRow++;
                else
                {
                    // The row is advanced once more before placing, so a vertical set that stops
                    // at centre row r is passed to PlaceBlocks with row r + 1.
                    currentRow++;
                    Reset();
                }
            }
        }

        private void Reset()
        {
            // Math.Min caps the row at the last board row, keeping the value passed within 0 to
            // Rows - 1 whenever the row is not negative.
            board.PlaceBlocks(currentSet, Math.Min(currentRow, board.Rows - 1), currentCol, horizontal);
            //Bring the speed back up
            dropTimer.Length = timerLength;
            // Restoring Length first also cancels the 0.01 speed-up set by Up in Update.
            dropTimer.Reset(true);
            currentRow = -1;
            // The new set starts horizontal, so the column is pulled back to 1 to Columns - 2; a
            // vertical set at column 0 would otherwise spill its left block off the board.
            currentCol = (int)MathHelper.Clamp(currentCol, 1f, board.Columns - 2);
            for (int i = 0; i < 3; i++)
                currentSetPos[i] = new Vector2(GameRoot.Random.RandFloat(-1000, 1000f), currentRow * 50 - 100);
            horizontal = 1;
            ChooseNewBlocks();
        }

        /// <summary>
        /// Cycles the colours one slot: right turns [a,b,c] into [c,a,b], left turns it into
        /// [b,c,a]; the sound pan follows the direction.
        /// </summary>
        public void SwapBlocks(bool right)
        {
            int temp = 0;
            Vector2 tempV = new Vector2();
            if (right)
            {
                temp = currentSet[1];
                currentSet[1] = currentSet[0];
                currentSet[0] = currentSet[2];
                currentSet[2] = temp;
                tempV = currentSetPos[1];
                currentSetPos[1] = currentSetPos[0];
                currentSetPos[0] = currentSetPos[2];
                currentSetPos[2] = tempV;
                GameRoot.SFX_SWAP.Play(1f, 0f, 1f);
            }
            else
            {
                temp = currentSet[0];
                currentSet[0] = currentSet[1];
                currentSet[1] = currentSet[2];
                currentSet[2] = temp;
                tempV = currentSetPos[0];
                currentSetPos[0] = currentSetPos[1];
                currentSetPos[1] = currentSetPos[2];
                currentSetPos[2] = tempV;
                GameRoot.SFX_SWAP.Play(1f, 0f, -1f);
            }
        }
        /// <summary>
        /// Each action accepts a fresh key press, a gamepad press, a stick flick past 0.5, or an
        /// auto-repeat from downTimer.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            //Moving left
            if (keyInput.CheckKeyPress(Keys.Left) || conInput.CheckGamePadPress(Buttons.DPadLeft) || downTimer[0] > 15
                || conInput.CheckThumbStickPress(true, false,true, -0.5f))
                MoveLeft();
            //Down timer
            if (conInput.IsGamePadButtonDown(Buttons.DPadLeft) || conInput.CheckThumbStickDown(true, false, true, -0.5f)
                || keyInput.IsKeyDown(Keys.Left))
                downTimer[0]++;
            else
                downTimer[0] = 0;
            //Moving right
            if (keyInput.CheckKeyPress(Keys.Right) || conInput.CheckGamePadPress(Buttons.DPadRight) || downTimer[1] > 15
                || conInput.CheckThumbStickPress(true, false,false, 0.5f))
                MoveRight();
            //Down timer
            if (conInput.IsGamePadButtonDown(Buttons.DPadRight) || conInput.CheckThumbStickDown(true, false ,false, 0.5f)
                || keyInput.IsKeyDown(Keys.Right))
                downTimer[1]++;
            else
                downTimer[1] = 0;

            //Swapping

            if (keyInput.CheckKeyPress(Keys.A) || conInput.CheckGamePadPress(Buttons.LeftShoulder))
                SwapBlocks(false);
            // A and D swap colours, while S and W below rotate the set's layout.
            if (keyInput.CheckKeyPress(Keys.D) || conInput.CheckGamePadPress(Buttons.RightShoulder))
                SwapBlocks(true);

            //Rotating

            if (keyInput.CheckKeyPress(Keys.S) || conInput.CheckGamePadPress(Buttons.RightTrigger))
            {
                // A refused rotation leaves the set unchanged but flashes it and plays the deny
                // sound.
                if (!RotateBlocks(true))
                {
                    flash = 1f;
                    GameRoot.SFX_ROTATE_DENY.Play(1f, 0f, 1f);
                }
                else
                    GameRoot.SFX_ROTATE.Play(1f, 0f, 1f);
            }
            if (keyInput.CheckKeyPress(Keys.W) || conInput.CheckGamePadPress(Buttons.LeftTrigger))
            {
                if (!RotateBlocks(false))
                {
                    flash = 1f;
                    GameRoot.SFX_ROTATE_DENY.Play(1f, 0f, -1f);
                }
                else
                    GameRoot.SFX_ROTATE.Play(1f, 0f, -1f);
            }

            //Drop

            if ((keyInput.CheckKeyPress(Keys.Down) || conInput.CheckGamePadPress(Buttons.DPadDown) || downTimer[2] > 15)
                || conInput.CheckThumbStickPress(true, true, true, -0.5f))
            {
                GameRoot.SFX_MOVE.Play(1f, 0f, 0f);
                // Drop goes through the timer instead of changing currentRow, so landing checks
                // stay in DropSet.
                dropTimer.Finish(true);
            }
            if(conInput.IsGamePadButtonDown(Buttons.DPadDown) || conInput.CheckThumbStickDown(true, true, true, -0.5f)
                || keyInput.IsKeyDown(Keys.Down))
                downTimer[2]++;
            else
                downTimer[2] = 0;

            //Speed up

            if (keyInput.CheckKeyPress(Keys.Up) || conInput.CheckGamePadPress(Buttons.DPadUp)
                || conInput.CheckThumbStickPress(true, true, false, 0.5f))
            {
                GameRoot.SFX_MOVE.Play(1f, 0f, -1f);
                // Stays this fast until Reset restores timerLength when the set lands.
                dropTimer.Length = 0.01f;
            }

            flash *= 0.9f;
            // Runs after input, so moves and rotations made this frame are applied before any drop
            // step.
            dropTimer.Update(gameTime);
        }
        /*
        |   Returns a bool saying weather we could move or not,
        |   eg if the rotation doesnt fit we dont move
        */
        private bool RotateBlocks(bool right)
        {
            // Leaving a horizontal layout needs the cells above and below the middle block empty;
            // rows above the board (negative) are not tested.
            if(horizontal == 3 || horizontal == 1)
            {
                if(currentRow - 1 >= 0 && !board.IsEmpty(currentCol,currentRow - 1) ||
                        currentRow + 1 >= 0 && !board.IsEmpty(currentCol, currentRow + 1))
                    return false;//Cant rotate, blocks in the way!
            }
            else
            {
                // Leaving a vertical layout needs a column on each side of the middle block and,
                // once on the board, both side cells empty.
                if (currentCol <= 0 || currentCol >= board.Columns - 1)
                    return false;//Cant rotate, were going to make the blocks go outside the board.
                else if (currentRow >= 0 && (!board.IsEmpty(currentCol - 1, currentRow) || !board.IsEmpty(currentCol + 1, currentRow)))
                    return false;//Blocks in the way!
            }
            // Every branch below advances horizontal one step, 0 to 1 to 2 to 3 to 0, whichever
            // the direction.
            int temp = 0;
            Vector2 tempV = new Vector2();
            // Going right, the array is reversed when leaving 0 or 2; going left, when leaving 1
            // or 3. For example, [a,b,c] at 1 turned left becomes layout 2 with [c,b,a].
            if (right)
            {
                switch (horizontal)
                {
                    case 0:
                        horizontal = 1;
                        temp = currentSet[0];
                        currentSet[0] = currentSet[2];
                        currentSet[2] = temp;
                        tempV = currentSetPos[0];
                        currentSetPos[0] = currentSetPos[2];
                        currentSetPos[2] = tempV;
                        break;
                    case 1:
                        horizontal = 2;
                        break;
                    case 2:
                        horizontal = 3;
                        temp = currentSet[0];
                        currentSet[0] = currentSet[2];
                        currentSet[2] = temp;
                        tempV = currentSetPos[0];
                        currentSetPos[0] = currentSetPos[2];
                        currentSetPos[2] = tempV;
                        break;
                    case 3:
                        horizontal = 0;
                        temp = currentSet[0];
                        break;
                }
            }
            else
            {
                
                switch (horizontal)
                {
                    case 0:
                        horizontal = 1;
                        temp = currentSet[0];
                        break;
                    case 1:
                        horizontal = 2;
                        temp = currentSet[0];
                        currentSet[0] = currentSet[2];
                        currentSet[2] = temp;
                        tempV = currentSetPos[0];
                        currentSetPos[0] = currentSetPos[2];
                        currentSetPos[2] = tempV;
                        break;
                    case 2:
                        horizontal = 3;
                        break;
                    case 3:
                        horizontal = 0;
                        temp = currentSet[0];
                        currentSet[0] = currentSet[2];
                        currentSet[2] = temp;
                        tempV = currentSetPos[0];
                        currentSetPos[0] = currentSetPos[2];
                        currentSetPos[2] = tempV;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// In a horizontal layout only the cell past the leftmost block, column currentCol - 2, is
        /// tested; above the board the test is just the edge.
        /// </summary>
        public bool MoveLeft()
        {
            if(horizontal == 1 || horizontal == 3)
            {
                if (currentRow == -1)//At the top
                {
                    if (currentCol - 2 >= 0)
                    {
                        GameRoot.SFX_MOVE.Play(1f, 0f, -1f);
                        currentCol--;
                    }
                }
                else if(board.IsEmpty(currentCol - 2, Math.Max(0, currentRow)))
                {
                    GameRoot.SFX_MOVE.Play(1f, 0f, -1f);
                    currentCol--;   
                }
                else
                    return false;
            }
            else
            {
                // A vertical set moves only if all three cells in column currentCol - 1 beside it
                // are empty, skipping rows above the board; no separate column bound is tested
                // here.
                if((currentRow - 1 < 0 || board.IsEmpty(currentCol - 1, currentRow - 1))
                    && (currentRow < 0 || board.IsEmpty(currentCol - 1, currentRow))
                    && (currentRow + 1 < 0 || board.IsEmpty(currentCol - 1, currentRow + 1)))
                {
                    GameRoot.SFX_MOVE.Play(1f, 0f, -1f);
                    currentCol--;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors MoveLeft: the cell tested is currentCol + 2, or the column at currentCol + 1 for
        /// a vertical set.
        /// </summary>
        public bool MoveRight()
        {
            if (horizontal == 1 || horizontal == 3)
            {
                if (currentRow == -1)
                {
                    if(currentCol + 2 < board.Columns)
                    {
                        GameRoot.SFX_MOVE.Play(1f, 0f, 1f);
                        currentCol++;
                    }
                }
                else if (board.IsEmpty(currentCol + 2, Math.Max(0, currentRow)))
                {
                    GameRoot.SFX_MOVE.Play(1f, 0f, 1f);
                    currentCol++;
                }
                else
                    return false;
            }
            else
            {
                if ((currentRow - 1 < 0 || board.IsEmpty(currentCol + 1, currentRow - 1))
                    && (currentRow < 0 || board.IsEmpty(currentCol + 1, currentRow))
                    && (currentRow + 1 < 0 || board.IsEmpty(currentCol + 1, currentRow + 1)))
                {
                    GameRoot.SFX_MOVE.Play(1f, 0f, 1f);
                    currentCol++;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Expects sb to be open in BackToFront mode with board.drawMatrix, as it ends that batch
        /// and reopens it for each block.
        /// </summary>
        public void Draw(ref GameRoot gr,ref SpriteBatch sb,ref Vector2 startPoint, GameTime gameTime)
        {
            for (int i = 0; i < currentSet.Length; i++)
            {
                Vector2 tempPosition = new Vector2();
                // Cells are 50 pixels: horizontal block i sits at column currentCol - 1 + i,
                // vertical block i at row currentRow - 1 + i.
                if (horizontal == 1 || horizontal == 3)
                    tempPosition = startPoint + new Vector2((50 * (currentCol - 1 + i)),(50 * (currentRow)));
                else 
                    tempPosition = startPoint + new Vector2((50 * currentCol), (50 * (currentRow - 1 + i)));
                if (currentSetPos[i] != tempPosition)//Not at its gameboard position, animate it towards it
                    currentSetPos[i] = tempPosition * 0.25f + currentSetPos[i] * 0.75f;//Linear interpolation towards the destination
                sb.End();
                sb.Begin(SpriteBlendMode.AlphaBlend,SpriteSortMode.Deferred,SaveStateMode.None, board.drawMatrix);
                // Colour values index BlockColor from value - 1, and flash blends that colour
                // towards white.
                sb.Draw(gr.GetPieceTexture(currentSet[i]), currentSetPos[i], null, Color.Lerp(GameRoot.BlockColor[currentSet[i] - 1],Color.White, flash), 0f, 
                    Vector2.Zero, 1f, SpriteEffects.None, 0.8f + i * 0.01f);
                sb.End();
                // Restores the sort mode the caller's batch is assumed to use for everything drawn
                // after the set.
                sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, board.drawMatrix);
            }
        }
    }
}
