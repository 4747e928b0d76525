/*
 * Holds named lists of animation frames and steps through the selected list over time. Each
 * MEAnimFrame2D carries a texture, a copy of its pixel data for per-pixel collision checks, a draw
 * rectangle and the seconds it stays on screen. MEAnimSet2D keys the frame lists by name and
 * tracks the current animation and frame index. Its Update advances the index by elapsed game time
 * scaled by playSpeed, and raises the end or loop callback when the index runs past either end.
 * Sets must be added and CurrentAnimation chosen before Update or the Current* getters do
 * anything; with nothing chosen the getters return null, empty or default values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor
{
    /// <summary>
    /// One animation frame; textureData holds Width*Height entries in row order, so index y*Width+x
    /// addresses a pixel.
    /// </summary>
    public class MEAnimFrame2D
    {
        // 2D Texture of this frame
        Texture2D texture;
        // Color[] of Texture2D's data for per pixel collsions
        Color[] textureData;

        // rectangle in which the frame will be drawn at
        public Rectangle drawRectangle;

        public Texture2D Texture
        {
            get { return texture; }
            // Replacing the texture always reallocates and refills the pixel copy, so TextureData
            // stays matched to the new texture's size.
            set
            {
                texture = value;
                textureData = new Color[texture.Width * texture.Height];
                texture.GetData(textureData);
            }
        }

        public Color[] TextureData
        {
            get { return textureData; }
        }

        /// <summary>
        /// Seconds this frame is shown before Update moves on; the default 1/30 is about 33 ms at
        /// playSpeed 1.
        /// </summary>
        public float count = 1f / 30f;

        public MEAnimFrame2D(Texture2D texture, Rectangle drawRectangle)
        {
            this.texture = texture;
            textureData = new Color[texture.Width * texture.Height];
            // Pixel data is copied only for SurfaceFormat.Color textures; for other formats the
            // array keeps default transparent black entries.
            if (texture.Format == SurfaceFormat.Color)
                this.texture.GetData(textureData);
            this.drawRectangle = drawRectangle;
        }

        /// <summary>
        /// Reads the pixel data whatever the format, and takes a custom display time.
        /// </summary>
        public MEAnimFrame2D(Texture2D texture, Rectangle drawRectangle, float count)
        {
            this.texture = texture;
            textureData = new Color[texture.Width * texture.Height];
            this.texture.GetData(textureData);
            this.drawRectangle = drawRectangle;
            this.count = count;
        }
    }

    public class MEAnimSet2D
    {
        /// <summary>Event Handler used for <code>AnimationEndEvent</code> and <code>AnimationLoopEvent</code>.</summary>
        /// <param name="sender">sender is the MEAnimSet2D that triggered the event.</param>
        public delegate void MEAnimEvent(object sender);
        /// <summary>
        /// Callbacks raised by Update; either may stay null, and then nothing is raised for it.
        /// </summary>
        MEAnimEvent animationEndEvent = null;
        MEAnimEvent animationLoopEvent = null;

        public MEAnimEvent AnimationEndEvent
        {
            get { return animationEndEvent; }
            set { animationEndEvent = value; }
        }

        public MEAnimEvent AnimationLoopEvent
        {
            get { return animationLoopEvent; }
            set { animationLoopEvent = value; }
        }

        // Name Value pairs for animations
        Dictionary<string, List<MEAnimFrame2D>> animSet = new Dictionary<string, List<MEAnimFrame2D>>();

        public Dictionary<string, List<MEAnimFrame2D>> AnimSet
        {
            get { return animSet; }
        }

        // multiplied to the frame counter, by default is 1
        public float playSpeed = 1.0f;
        // should the animation loop
        public bool loop = false;
        /// <summary>
        /// Empty string means no animation is selected; together with currentFrame == -1 it is what
        /// every Current* getter checks.
        /// </summary>
        private string curAnim = string.Empty;
        public string CurrentAnimation
        {
            get { return curAnim; }
            // Assigning a known name, even the current one, restarts at frame 0; an unknown name
            // clears the selection.
            set
            {
                if (DoesSetExist(value))
                {
                    curAnim = value;
                    currentFrame = 0;
                }
                else
                {
                    curAnim = string.Empty;
                    currentFrame = -1;
                }
            }
        }

        private float curTime = 0;
        private int currentFrame = -1;

        public MEAnimFrame2D CurrentFrame
        {
            get
            {
                if (curAnim != string.Empty && currentFrame != -1)
                {
                    return animSet[curAnim][currentFrame];
                }
                return null;
            }
        }

        public int CurrentFrameIndex
        {
            get { return currentFrame; }
            // Values at or past the frame count wrap by repeated subtraction, e.g. 7 with 3 frames
            // gives 4 and then 1.
            set
            {
                if (curAnim != string.Empty)
                {
                    while (value >= animSet[curAnim].Count)
                        value -= animSet[curAnim].Count;

                    currentFrame = value;
                }
                else
                {
                    currentFrame = -1;
                }
            }
        }

        public Texture2D CurrentTexture
        {
            get
            {
                if (curAnim != string.Empty && currentFrame != -1)
                {
                    return animSet[curAnim][currentFrame].Texture;
                }
                return null;
            }
        }

        public Color[] CurrentTextureData
        {
            get
            {
                if (curAnim != string.Empty && currentFrame != -1)
                {
                    return animSet[curAnim][currentFrame].TextureData;
                }
                // An empty array rather than null, so callers can iterate it without a null check.
                return new Color[0];
            }
        }

        public Rectangle CurrentDrawRectangle
        {
            get
            {
                if (curAnim != string.Empty && currentFrame != -1)
                {
                    return animSet[curAnim][currentFrame].drawRectangle;
                }
                return new Rectangle();
            }
        }

        public MEAnimSet2D() { }
        public MEAnimSet2D(Dictionary<string, List<MEAnimFrame2D>> animSet) { this.animSet = animSet; }

        /// <summary>
        /// Adds an empty frame list and returns the key actually used, which may carry a numeric
        /// suffix.
        /// </summary>
        public string AddSet(string animationName)
        {
            // the set was not there
            List<MEAnimFrame2D> temp = new List<MEAnimFrame2D>();
            if (!DoesSetExist(animationName))
                animSet.Add(animationName, temp);
            else // Animation with given name already exists, this will fix that and make recalling the name possible
            {
                // count the number of sets that already exist with this prefix
                int num = 0;
                string anim = "_"; // preset the string to incorporate an undre
                // Counts every key containing the name as a substring, e.g. with 'walk' present
                // num is 1 and the new key is 'walk_01'; with 'walk' and 'walk_01' present the
                // next one is 'walk_02'.
                foreach (string s in animSet.Keys)
                {
                    if (s.Contains(animationName))
                        num++;
                }
                // add suffix based on how many have already been added
                if (num < 10)
                    anim += "0" + num.ToString(); // if its going to be less than 10, add a 0 to make _02 or _98 instead of _2 or _98
                else
                    anim += num.ToString();

                //add the name set
                animationName += anim;
                animSet.Add(animationName, temp);
                //return the string used to store it in case they forget the exact suffix
            }
            return animationName;
        }

        public string AddSet(string animationName, List<MEAnimFrame2D> list)
        {
            // Goes through AddSet so clashing names get the same suffixing, then replaces the
            // empty list with the caller's list reference.
            string set = AddSet(animationName);
            animSet[set] = list;
            return set;
        }

        /// <summary>
        /// Returns false and adds nothing when the name is unknown; names must match the key AddSet
        /// returned.
        /// </summary>
        public bool AddFrame(string animationName, MEAnimFrame2D frame)
        {
            if (DoesSetExist(animationName))
            {
                animSet[animationName].Add(frame);
                return true;
            }
            return false;
        }

        public bool AddFrame(string animationName, List<MEAnimFrame2D> frames)
        {
            if (DoesSetExist(animationName))
            {
                animSet[animationName].AddRange(frames);
                return true;
            }
            return false;
        }

        private bool DoesSetExist(string animationName)
        {
            return animSet.ContainsKey(animationName);
        }

        public void Update(GameTime gameTime)
        {
            // Sets with zero or one frame, or a playSpeed of 0, never advance.
            if (curAnim != string.Empty && animSet[curAnim].Count > 1 && playSpeed != 0)
            {
                // Only the magnitude of playSpeed scales time; e.g. at 2.0 with 16 ms ticks, 32 ms
                // accrue per tick, so a 1/30 s frame changes on the second tick.
                curTime += (float)gameTime.ElapsedGameTime.TotalSeconds * Math.Abs(playSpeed);
                if (curTime > animSet[curAnim][currentFrame].count)
                {
                    // The sign of playSpeed picks the direction, so negative speeds step through
                    // the frames backwards.
                    currentFrame += Math.Sign(playSpeed);
                    if (currentFrame < 0 || currentFrame > animSet[curAnim].Count - 1)
                    {
                        // Once the index leaves 0..Count-1 it is passed to MEMath.Loop with those
                        // bounds before any callback runs, so handlers see the adjusted index.
                        currentFrame = MEMath.Loop(currentFrame, 0, animSet[curAnim].Count - 1);
                        // The end callback fires only when looping is off and one is set; in every
                        // other case the loop callback fires if it is set.
                        if (!loop && animationEndEvent != null)
                        {
                            animationEndEvent(this);
                        }
                        else if (animationLoopEvent != null)
                        {
                            animationLoopEvent(this);
                        }
                    }
                    // The timer restarts at zero for the new frame.
                    curTime = 0;
                }
            }
        }
    }
}
