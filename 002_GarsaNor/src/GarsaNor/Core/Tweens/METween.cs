/*
 * Base tween built on METimer. It holds the target object and the ease type, and on each timer
 * update it calls updateTween, which subclasses override to write eased values. The automate flags
 * decide whether the tween starts at once and whether it removes and disposes itself when EndEvent
 * fires. Disposal runs finalUpdate, which sets the time to Length and calls updateTween once more,
 * so the object gets the values for the end time. Static helpers interpolate linearly and map a
 * percent through the ease curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace GarsaNor
{
    public class METween : METimer
    {
        private MEObj2D obj;
        public METweenEaseType easeType;
        
        public MEObj2D Obj
        {
            get {
                return obj;
            }
        }

        public METween(MEObj2D obj, METweenEaseType easeType, float length, int loopCount, bool[] automate, Game game)
            : base(length, loopCount, game)
        {
            this.obj = obj;
            this.easeType = easeType;

            // automate must hold at least two entries: index 0 starts the timer here, and index 1
            // wires Destroy to EndEvent.
            if (automate[0])
            {
                Start();
            }
            if (automate[1])
            {
                EndEvent += Destroy;
            }

            Disposed += finalUpdate;
        }

        public virtual void Destroy(object sender)
        {
            // The guard lets a tween that was never added to Components still be destroyed.
            if (Game.Components.Contains(this))
            {
                Game.Components.Remove(this);
            }
            Dispose();
        }

        public virtual void finalUpdate(object sender, EventArgs e)
        {
            currentTime = Length;
            updateTween();
        }

        public override void updateTimer(GameTime gameTime)
        {
            // The object is written before the base timer handles this frame.
            updateTween();

            base.updateTimer(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            updateTimer(gameTime);

            base.Update(gameTime);
        }

        public virtual void updateTween()
        {
            return;
        }

        public static float TweenValue(float percent, float startValue, float endValue)
        {
            // 0.25 between 10 and 50 gives 20; percents outside 0–1 extrapolate.
            return (percent * (endValue - startValue)) + startValue;
        }
        public static float TweenPercentage(float value, float startValue, float endValue)
        {
            // This is the inverse of TweenValue: 20 between 10 and 50 gives 0.25. Equal start and
            // end values divide by zero.
            return (value - startValue) / (endValue - startValue);
        }
        public static float ConvertPercentage(METweenEaseType easeType, float percent)
        {
            // At 0.5, EaseIn gives about 0.293, EaseOut about 0.707 and Quad_EaseOut 0.75.
            // Parabolic and AbsParabolic give 1 there and 0 at both ends. Regular falls through
            // unchanged.
            switch(easeType)
            {
                case METweenEaseType.EaseIn:
                    return (float)(-Math.Cos(0.5 * percent * Math.PI)) + 1;

                case METweenEaseType.EaseOut:
                    return (float)(Math.Sin(0.5 * percent * Math.PI));

                case METweenEaseType.EaseInOut:
                    return 0.5f * (float)Math.Cos((percent * Math.PI) - Math.PI) + 0.5f;

                case METweenEaseType.Parabolic:
                    return (float)(-4 * Math.Pow(percent - 0.5, 2) + 1);

                case METweenEaseType.AbsParabolic:
                    return (float)(-2 * Math.Abs(percent - 0.5) + 1);

                case METweenEaseType.Quad_EaseOut:
                    return 1 - (1 - percent) * (1 - percent);
            }

            return percent;
        }
    }
    public enum METweenEaseType
    {
        Regular,
        EaseIn,
        EaseOut,
        EaseInOut,
        Parabolic,
        AbsParabolic,
        Quad_EaseOut,
    }
}
