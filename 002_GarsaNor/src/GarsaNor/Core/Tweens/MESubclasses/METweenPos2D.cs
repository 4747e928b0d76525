/*
 * Moves a 2D object's local X and/or Y between two vectors as the timer runs. The constructor
 * picks the axes from the letters of the coordinate enum name, and updateTween writes the eased
 * positions.
 */
using System;
using Microsoft.Xna.Framework;

namespace GarsaNor
{
    public class METweenPos2D : METween
    {
        public Vector2 srtVec;
        public Vector2 endVec;
        private bool moveX;
        private bool moveY;

        public METweenPos2D(MEObj2D obj, METweenEaseType easeType, METweenCoorType coor, Vector2 srtVec, Vector2 endVec, float length, int loopCount, bool[] automate, Game game)
            : base(obj, easeType, length, loopCount, automate, game)
        {
            this.srtVec = srtVec;
            this.endVec = endVec;

            // Only X and Y are searched for, so XZ moves just X, and ZW moves nothing.
            string coorStr = coor.ToString();
            if (coorStr.IndexOf("X") != -1)
            {
                moveX = true;
            }
            if (coorStr.IndexOf("Y") != -1)
            {
                moveY = true;
            }
        }

        public override void updateTween()
        {
            // With srtVec.X 0, endVec.X 100 and an eased value of 0.75, LocalX becomes 75.
            float tempPercent = METween.ConvertPercentage(easeType, Percent);

            if (moveX)
            {
                Obj.LocalX = TweenValue(tempPercent, srtVec.X, endVec.X);
            }

            if (moveY)
            {
                Obj.LocalY = TweenValue(tempPercent, srtVec.Y, endVec.Y);
            }

            base.updateTween();
        }
    }
}
