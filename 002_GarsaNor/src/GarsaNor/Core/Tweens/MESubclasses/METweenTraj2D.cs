/*
 * Moves a 2D object along an arc. The base path is a straight eased line from srtVec to endVec. A
 * parabolic bump, zero at both ends and largest halfway, is subtracted from Y or, when affectY is
 * false, from X.
 */
using Microsoft.Xna.Framework;

namespace GarsaNor
{
    public class METweenTraj2D : METween
    {
        public Vector2 srtVec;
        public Vector2 endVec;
        private Vector2 midVec;
        public float height;

        private bool coorHeight = true;
        private bool affectY = true;

        public METweenTraj2D(MEObj2D obj, METweenEaseType easeType, Vector2 srtVec, Vector2 endVec, float length, int loopCount, float height, bool[] automate, bool coorHeight, bool affectY, Game game)
            : base(obj, easeType, length, loopCount, automate, game)
        {
            this.srtVec = srtVec;
            this.endVec = endVec;
            // The midpoint is needed only to turn an absolute peak coordinate into an offset.
            this.midVec = new Vector2(0.5f * (srtVec.X + endVec.X), 0.5f * (srtVec.Y + endVec.Y));
            this.height = height;
            this.coorHeight = coorHeight;
            this.affectY = affectY;

            // With coorHeight, height is the peak's coordinate: midpoint Y 200 and height 120
            // store 80, so the arc tops out at Y 120.
            if (coorHeight)
            {
                if (affectY)
                {
                    this.height = midVec.Y - height;
                }
                else
                {
                    this.height = midVec.X - height;
                }
            }
        }

        public override void updateTween()
        {
            float tempPercentX = METween.ConvertPercentage(easeType, Percent);
            // The bump always uses Parabolic, whatever easeType is: Percent 0 and 1 give 0, and
            // 0.5 gives 1.
            float tempPercentY = METween.ConvertPercentage(METweenEaseType.Parabolic, Percent);

            Obj.LocalX = TweenValue(tempPercentX, srtVec.X, endVec.X);
            Obj.LocalY = TweenValue(tempPercentX, srtVec.Y, endVec.Y);

            if (affectY)
            {
                // Because the bump is subtracted, a positive height moves the object toward
                // smaller Y.
                Obj.LocalY -= METween.TweenValue(tempPercentY, 0, height);
            }
            else
            {
                Obj.LocalX -= METween.TweenValue(tempPercentY, 0, height);
            }

            base.updateTween();
        }
    }
}
