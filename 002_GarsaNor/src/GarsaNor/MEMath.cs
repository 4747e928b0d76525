/*
 * Static float helpers over System.Math and XNA's MathHelper. Trig helpers take a flag for degrees
 * or radians: degree input is converted before Math is called, and atan2 results are converted
 * afterwards. Also provides distances, angles between points, roots and wrap-around stepping for
 * counters.
 */
using System;
using Microsoft.Xna.Framework;

namespace GarsaNor {
	public class MEMath {
		/// <summary>
		/// Float casts of Math.PI fractions; PIo4 is about 0.785.
		/// </summary>
		public static float PIo4 { get { return (float)(Math.PI / 4); } }
		public static float PIo2 { get { return (float)(Math.PI / 2); } }
		public static float PI { get { return (float)(Math.PI); } }

		// Radian <-> Degree & Other Conversions 
		public static Vector2 CosSinVec(float angle, bool inRadians) {
			if (!inRadians) { angle = MathHelper.ToRadians(angle); }
			return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
		}
		public static Vector2 CosSinVec(float angle, bool inRadians, float coefficient) {
			return coefficient*CosSinVec(angle, inRadians);
		}
		/// <summary>
		/// Scales component-wise, so coefficient (2, 1) traces an ellipse; angle 0 gives (2, 0).
		/// </summary>
		public static Vector2 CosSinVec(float angle, bool inRadians, Vector2 coefficient) {
			return coefficient*CosSinVec(angle, inRadians);
		}
		public static float GetDistance(float valueOne, float valueTwo) {
			return Math.Abs(valueOne - valueTwo);
		}
		public static float GetDistance(Vector2 vectorOne, Vector2 vectorTwo) {
			return Vector2.Distance(vectorOne, vectorTwo);
		}
		public static float GetDistance(Vector3 vectorOne, Vector3 vectorTwo) {
			return Vector3.Distance(vectorOne, vectorTwo);
		}
		public static float GetDistance(Vector4 vectorOne, Vector4 vectorTwo) {
			return Vector4.Distance(vectorOne, vectorTwo);
		}
		/// <summary>
		/// Angle of vectorOne minus vectorTwo, which points from vectorTwo toward vectorOne and is
		/// the opposite of GetAngle2D. For (0,0) and (1,0) this gives π, while GetAngle2D gives 0.
		/// </summary>
		public static float GetAngle(Vector2 vectorOne, Vector2 vectorTwo, bool inRadians) {
			vectorOne = vectorOne - vectorTwo;
			float angle = (float)Math.Atan2(vectorOne.Y, vectorOne.X);
			if (!inRadians) { angle = MathHelper.ToDegrees(angle); }
			return angle;
		}
		public static float Atan2(float y, float x) {
			return (float)(Math.Atan2(y, x));
		}
		public static float Atan2(float y, float x, bool radians) {
			if (radians) { return (float)(Math.Atan2(y, x)); } else { return MathHelper.ToDegrees((float)(Math.Atan2(y, x))); }
		}
		public static float Cos (float n, bool radians) {
			if (!radians) { n = MathHelper.ToRadians(n); }
			float r = (float)Math.Cos (n);
			return r;
		}
		public static float Sin(float n, bool radians) {
			if (!radians) { n = MathHelper.ToRadians(n); }
			float r = (float)Math.Sin(n);
			return r;
		}
		public static float Floor(float n) {
			return (float)Math.Floor(n);
		}
		public static float Ceil(float n) {
			return (float)Math.Ceiling(n);
		}
		/// <summary>
		/// Uses floor, so negatives yield a positive fraction: Frac(-1.25) is -1.25 - (-2) = 0.75.
		/// </summary>
		public static float Frac(float n) {
			return (float)(n - Math.Floor(n));
		}
		public static float Tan(float n, bool radians) {
			if (radians) { return (float)Math.Tan(n); } else { return (float)Math.Tan(MathHelper.ToRadians(n)); }
		}
		public static float Round(float n) {
			return (float)Math.Round(n);
		}
		/// <summary>
		/// Square root as Math.Pow(n, 0.5); a negative n yields NaN.
		/// </summary>
		public static float Root(float n) {
			float pow = 2;
			return (float)(Math.Pow(n, 1 / pow));
		}
		public static float Root(float n, float pow) {
			// A zero exponent returns Math.Pow(n, 0), which is 1, rather than raising n to 1/0.
			// Otherwise Root(8, 3) is 2.
			if (pow == 0){ return (float)Math.Pow(n, pow); }
			return (float)(Math.Pow(n, 1 / pow));
		}
		public static float Pow(float n, float pow) {
			return (float)Math.Pow(n, pow);
		}

		// Number Looping
		public static int Loop(int n, int minValue, int maxValue) {
			if (n < minValue) { n = maxValue; }
			if (n > maxValue) { n = minValue; }
			return n;
		}
		public static float Loop(float n, float minValue, float maxValue) {
			if (n < minValue) { n = maxValue; }
			if (n > maxValue) { n = minValue; }
			return n;
		}

		// Other Methods
		public static float GetAngle2D(Vector2 v1, Vector2 v2, bool radians) {
			float n = (float)Math.Atan2(v2.Y - v1.Y, v2.X - v1.X);
			return (radians) ? n : MathHelper.ToDegrees(n);
		}
		public static float GetDistance2D(Vector2 v1, Vector2 v2) {
			return Vector2.Subtract(v1, v2).Length();
		}
	}
}
