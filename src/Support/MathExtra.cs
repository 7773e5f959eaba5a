/*
 * Static math and random helpers that all share one Random instance. Angles are in radians, with Y
 * negated so that positive angles turn counter-clockwise on a Y-down screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections;

namespace YCOM.Support
{
    //misc math functions
    public static class MathExtra
    {
        private static Random random = new Random();

        // between 0 and 1
        public static float GetRandomFloat()
        {
            return (float)random.NextDouble();
        }

        /// <summary>
        /// min is inclusive and maxExclusive is not; equal bounds return min, and min greater than
        /// maxExclusive makes Random.Next throw.
        /// </summary>
        public static int GetRandomInt(int min, int maxExclusive)
        {
            return random.Next(min,maxExclusive);
        }

        // these are from radians 
        public static float GetAngleFromVector(Vector2 vector)
        {
            // Negating Atan2 makes the on-screen up vector (0,-1) map to pi/2; GetVectorFromAngle
            // is its inverse.
            return (float)-Math.Atan2(vector.Y, vector.X);
        }
        public static Vector2 GetVectorFromAngle(float angle)
        {
            return new Vector2((float)Math.Cos(angle), -(float)Math.Sin(angle));
        }


        // list extension method to randomly rearrange element
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                // Fisher–Yates shuffle: k is drawn from 0..n and that element is swapped into slot
                // n, so each ordering is equally likely; lists of zero or one items are left as
                // they are.
                int k = random.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }


}
