/*
 * Animates selected color channels of a 2D object between two colors. The constructor reads which
 * channels to change from the letters in the channel enum's name. Each updateTween call eases the
 * timer's Percent and writes the interpolated channel values onto the object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor
{
    public class METweenColor : METween
    {
        public Color srtColor;
        public Color endColor;
        private bool changeR;
        private bool changeG;
        private bool changeB;
        private bool changeA;

        public METweenColor(MEObj2D obj, METweenEaseType easeType, METweenColorChannel channel, Color srtColor, Color endColor, float length, int loopCount, bool[] automate, Game game)
            : base(obj, easeType, length, loopCount, automate, game)
        {
            this.srtColor = srtColor;
            this.endColor = endColor;

            // Channels are chosen by the capital letters in the enum name, so RGA sets changeR,
            // changeG and changeA while changeB stays false.
            string channelStr = channel.ToString();

            if (channelStr.IndexOf("R") != -1) 
            {
                changeR = true;
            }
            if (channelStr.IndexOf("G") != -1) 
            {
                changeG = true;
            }
            if (channelStr.IndexOf("B") != -1) 
            {
                changeB = true;
            }
            if (channelStr.IndexOf("A") != -1)
            {
                changeA = true;
            }
        }

        public override void updateTween()
        {
            // The ease is computed once and shared by every channel so they stay in step;
            // EaseInOut at Percent 0.5 yields 0.5, halfway between the two colors.
            float tempPercent = METween.ConvertPercentage(easeType, Percent);

            if (changeR)
            {
                Obj.ColorRed = TweenValue(tempPercent, srtColor.R, endColor.R);
            }

            if (changeG)
            {
                Obj.ColorGreen = TweenValue(tempPercent, srtColor.G, endColor.G);
            }

            if (changeB)
            {
                Obj.ColorBlue = TweenValue(tempPercent, srtColor.B, endColor.B);
            }

            if (changeA)
            {
                // Alpha comes from the colors' A bytes; 255 to 0 at an eased 0.25 gives 191.25.
                Obj.Alpha = TweenValue(tempPercent, srtColor.A, endColor.A);
            }
  
            base.updateTween();
        }
    }
}
