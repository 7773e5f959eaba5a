/*
 * Integer 2D coordinates with component-wise arithmetic, value equality and a matching hash, used
 * for grid positions of tiles and entities.
 */
using System;
using Microsoft.Xna.Framework;

namespace YCOM.Support
{
    /// <summary>
    /// Integer grid point; a value type, so it can key dictionaries and compare with == and !=.
    /// </summary>
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public static readonly Vector2Int UnitX = new Vector2Int(1, 0);
        public static readonly Vector2Int UnitY = new Vector2Int(0, 1);
        public static readonly Vector2Int One = new Vector2Int(1, 1);

        public int X;
        public int Y;

        public Vector2Int(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(X, Y);
        }

        /// <summary>
        /// Truncates each component toward zero.
        /// </summary>
        public static Vector2Int FromVector2(Vector2 v)
        {
            // Casting truncates toward zero, so (-0.5, 1.9) becomes (0, 1): points just left of or
            // above the origin land on 0, not -1.
            return new Vector2Int((int)v.X, (int)v.Y);
        }

        public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.X + b.X, a.Y + b.Y); }
        public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.X - b.X, a.Y - b.Y); }
        public static Vector2Int operator *(Vector2Int a, int s) { return new Vector2Int(a.X * s, a.Y * s); }
        /// <summary>
        /// Integer division also truncates toward zero, so (-3, 5) / 2 is (-1, 2); dividing by 0
        /// throws DivideByZeroException.
        /// </summary>
        public static Vector2Int operator /(Vector2Int a, int s) { return new Vector2Int(a.X / s, a.Y / s); }
        public static bool operator ==(Vector2Int a, Vector2Int b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }

        public bool Equals(Vector2Int other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector2Int && this == (Vector2Int)obj; }
        /// <summary>
        /// Distinct points can share a hash, for instance (1, 0) and (0, 7919), which dictionaries
        /// tell apart through Equals; in the default unchecked context the multiply wraps on
        /// overflow.
        /// </summary>
        public override int GetHashCode() { return X * 7919 + Y; }
        public override string ToString() { return "(" + X + ", " + Y + ")"; }
    }
}
