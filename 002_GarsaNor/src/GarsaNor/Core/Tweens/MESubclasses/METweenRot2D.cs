/*
 * Turns a 2D object's LocalRotation from srtAngle to endAngle using the eased timer Percent.
 */
using Microsoft.Xna.Framework;

namespace GarsaNor
{
    public class METweenRot2D : METween
    {
        public float srtAngle;
        public float endAngle;

        public METweenRot2D(MEObj2D obj, METweenEaseType easeType, float srtAngle, float endAngle, float length, int loopCount, bool[] automate, Game game)
            : base(obj, easeType, length, loopCount, automate, game)
        {
            this.srtAngle = srtAngle;
            this.endAngle = endAngle;
        }

        public override void updateTween()
        {
            float tempPercent = METween.ConvertPercentage(easeType, Percent);
            // The value is interpolated straight across, so 350 to 10 passes 180 at an eased 0.5.
            Obj.LocalRotation = TweenValue(tempPercent, srtAngle, endAngle);

            base.updateTween();
        }
    }
}
