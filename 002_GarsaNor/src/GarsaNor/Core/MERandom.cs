/*
 * Wraps System.Random with helpers that return values between two bounds given in either order,
 * plus a list pick, random vectors and colours, and a one-in-N roll. The seeded constructor makes
 * the sequence repeat for the same seed. RandFloat underlies the vector and colour helpers, and
 * RandInt underlies Choose and RollDie.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor
{
    public class MERandom
    {
        private System.Random random;

        public MERandom()
        {
            random = new System.Random();
        }

        public MERandom(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>
        /// Includes both bounds in either order; Next excludes its upper limit, hence the +1, e.g.
        /// RandInt(5, 2) calls Next(2, 6) and returns 2 to 5.
        /// </summary>
        public int RandInt(int a, int b)
        {
            int randVal = 0;
            if(a < b)
            {
                randVal = random.Next(a, b+1);
            }
            else
            {
                randVal = random.Next(b, a+1);
            }

            return randVal;
        }

        /// <summary>
        /// NextDouble lies in [0, 1), so the result runs from the smaller bound up to but not
        /// including the larger.
        /// </summary>
        public float RandFloat(float a, float b)
        {
            float randVal = 0.0f;

            if(a < b)
            {
                randVal = (float)random.NextDouble() * (b - a) + a;
            }
            else
            {
                randVal = (float)random.NextDouble() * (a - b) + b;
            }

            return randVal;
        }

        /// <summary>
        /// Throws on an empty list; otherwise every element has an equal chance.
        /// </summary>
        public object Choose(List<object> list)
        {
            int count = list.Count - 1;

            if(count == -1)
            {
                throw new Exception("List must have at least one memeber");
            }

            object temp = list[RandInt(0, count)];

            return temp;
        }

        public Vector2 RandVec2(float xMin, float yMin, float xMax, float yMax)
        {
            return new Vector2(RandFloat(xMin, xMax), RandFloat(yMin, yMax));
        }

        public Vector2 RandVec2(Vector2 Vec1, Vector2 Vec2)
        {
            return new Vector2(RandFloat(Vec1.X, Vec2.X), RandFloat(Vec1.Y, Vec2.Y));
        }

        public Vector3 RandVec3(float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            return new Vector3(RandFloat(xMin, xMax), RandFloat(yMin, yMax), RandFloat(zMin, zMax));
        }

        /// <summary>
        /// Each channel goes to Color's float constructor, which takes 0 to 1 per channel.
        /// </summary>
        public Color RandColor(float minR, float maxR, float minG, float maxG, float minB, float maxB)
        {
            return new Color(RandFloat(minR, maxR), RandFloat(minG, maxG), RandFloat(minB, maxB));
        }

        public Color RandColor(float minR, float maxR, float minG, float maxG, float minB, float maxB, float minA, float maxA)
        {
            Color temp = RandColor(minR, maxR, minG, maxG, minB, maxB);
            // Alpha is drawn in the same 0 to 1 range and scaled to a byte, e.g. 0.5 gives 127
            // after truncation.
            temp.A = (byte)(RandFloat(minA, maxA) * 255);
            return temp;
        }

        /// <summary>
        /// True when a roll from 1 to sides lands on 1, e.g. 6 sides gives a one-in-six chance.
        /// </summary>
        public bool RollDie(int sides)
        {
            if(RandInt(1,sides) == 1)
            {
                return true;
            }
            return false;
        }
    }
}
