/*
 * Static helpers that ease a percent through METween.ConvertPercentage and then blend colors or
 * vectors with the XNA Lerp methods, with no timer involved.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor
{
    public class METweenLibrary
    {
        public static Color LerpColor(Color colorA, Color colorB, float percent, METweenEaseType easeType)
        {
            // With Parabolic or AbsParabolic, percent 1 eases back to 0, so the result returns to
            // colorA.
            percent = METween.ConvertPercentage(easeType, percent);
            return Color.Lerp(colorA, colorB, percent);
        }

        public static Vector2 LerpVector2(Vector2 vecA, Vector2 vecB, float percent, METweenEaseType easeType)
        {
            percent = METween.ConvertPercentage(easeType, percent);
            return Vector2.Lerp(vecA, vecB, percent);
        }

        public static Vector3 LerpVector3(Vector3 vecA, Vector3 vecB, float percent, METweenEaseType easeType)
        {
            percent = METween.ConvertPercentage(easeType, percent);
            return Vector3.Lerp(vecA, vecB, percent);
        }
    }
}
