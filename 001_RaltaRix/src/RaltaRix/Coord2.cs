/*
 * Integer 2D grid coordinate with component-wise arithmetic, lexicographic ordering, equality, and
 * conversions to Unity vectors, int2 and Coord3. Float-producing steps, such as scaling and
 * conversion from Vector2, round back to ints through MathfX.LinearRoundToInt. Rotation snaps to
 * quarter turns. Range fills a pooled list and copies it to an array before returning the list to
 * the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Pool;

namespace RaltaRix
{
    [Serializable]
    public struct Coord2 : IArithmetic<Coord2>, IComparable<Coord2>, IEquatable<Coord2>, IEqualityComparer<Coord2>
    {
        public int x;
        public int y;

        public static Coord2 zero => new Coord2(0, 0);
        public static Coord2 one => new Coord2(1, 1);
        public static Coord2 right => new Coord2(1, 0);
        public static Coord2 left => new Coord2(-1, 0);
        public static Coord2 up => new Coord2(0, 1);
        public static Coord2 down => new Coord2(0, -1);

        public Coord2 MinValue => new Coord2(Int32.MinValue, Int32.MinValue);

        public Coord2 MaxValue => new Coord2(Int32.MaxValue, Int32.MaxValue);

        public bool LT(Coord2 other)
        {
            return CompareTo(other) < 0;
        }

        public bool GT(Coord2 other)
        {
            return CompareTo(other) > 0;
        }

        public bool LTE(Coord2 other)
        {
            return CompareTo(other) <= 0;
        }

        public bool GTE(Coord2 other)
        {
            return CompareTo(other) >= 0;
        }

        public Coord2 ADD(Coord2 other)
        {
            return new Coord2(
                x + other.x,
                y + other.y
            );
        }

        public Coord2 SUB(Coord2 other)
        {
            return new Coord2(
                x - other.x,
                y - other.y
            );
        }

        public bool Equals(Coord2 other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            // ValueType.Equals(null) returns false, so comparing with null is false.
            if (obj == null) return base.Equals(null);

            if (obj is Coord2)
            {
                var other = (Coord2) obj;
                return Equals(other);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Orders by x first and by y only on a tie, so (1,5) &lt; (2,0) and (2,0) &lt; (2,3); the
        /// comparison operators and LT/GT all go through here.
        /// </summary>
        public int CompareTo(Coord2 other)
        {
            var xComp = x.CompareTo(other.x);

            if (xComp != 0)
            {
                return xComp;
            }
            else
            {
                return y.CompareTo(other.y);
            }
        }

        public bool Equals(Coord2 a, Coord2 b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// The comparer hash mixes with 17 and 23, so (1,2) gives (17*23+1)*23+2 = 9018, while the
        /// GetHashCode override gives 3 for the same value; each still matches for equal coords.
        /// </summary>
        public int GetHashCode(Coord2 coord2)
        {
            unchecked
            {
                var hash = 17;
                hash = hash * 23 + coord2.x.GetHashCode();
                hash = hash * 23 + coord2.y.GetHashCode();
                return hash;
            }
        }

        public static Coord2 operator +(Coord2 c1, Coord2 c2)
        {
            return c1.ADD(c2);
        }

        public static Coord2 operator -(Coord2 c1, Coord2 c2)
        {
            return c1.SUB(c2);
        }

        public static bool operator <(Coord2 c1, Coord2 c2)
        {
            return c1.LT(c2);
        }

        public static bool operator <=(Coord2 c1, Coord2 c2)
        {
            return c1.LTE(c2);
        }

        public static bool operator >(Coord2 c1, Coord2 c2)
        {
            return c1.GT(c2);
        }

        public static bool operator >=(Coord2 c1, Coord2 c2)
        {
            return c1.GTE(c2);
        }

        public static bool operator ==(Coord2 c1, Coord2 c2)
        {
            return c1.Equals(c2);
        }

        public static bool operator !=(Coord2 c1, Coord2 c2)
        {
            return !c1.Equals(c2);
        }

        /// <summary>
        /// Scales each axis as a float and rounds each result back through MathfX.LinearRoundToInt
        /// on its own.
        /// </summary>
        public static Coord2 operator *(Coord2 c1, float scale)
        {
            return new Coord2(
                MathfX.LinearRoundToInt(c1.x * scale),
                MathfX.LinearRoundToInt(c1.y * scale)
            );
        }

        /// <summary>
        /// Dividing by 0f doesn't throw; it yields float infinity or NaN before rounding.
        /// </summary>
        public static Coord2 operator /(Coord2 c1, float scale)
        {
            return new Coord2(
                MathfX.LinearRoundToInt(c1.x / scale),
                MathfX.LinearRoundToInt(c1.y / scale)
            );
        }

        public static Coord2 operator *(Coord2 c1, Coord2 c2)
        {
            return new Coord2(
                MathfX.LinearRoundToInt(c1.x * c2.x),
                MathfX.LinearRoundToInt(c1.y * c2.y)
            );
        }

        /// <summary>
        /// The components are divided as ints before rounding, so 7/2 is already truncated to 3. A
        /// zero component in c2 throws DivideByZeroException.
        /// </summary>
        public static Coord2 operator /(Coord2 c1, Coord2 c2)
        {
            return new Coord2(
                MathfX.LinearRoundToInt(c1.x / c2.x),
                MathfX.LinearRoundToInt(c1.y / c2.y)
            );
        }

        public static explicit operator Vector2(Coord2 coord)
        {
            return new Vector2(coord.x, coord.y);
        }

        /// <summary>
        /// Explicit because the float components are rounded and so may change.
        /// </summary>
        public static explicit operator Coord2(Vector2 vector)
        {
            return new Coord2(vector);
        }

        public static implicit operator Vector2Int(Coord2 coord)
        {
            return new Vector2Int(coord.x, coord.y);
        }

        /// <summary>
        /// Goes through Vector2, so each component passes float conversion and MathfX rounding.
        /// </summary>
        public static implicit operator Coord2(Vector2Int vector)
        {
            return new Coord2((Vector2) vector);
        }

        /// <summary>
        /// Keeps x and z and drops y, so a Coord3 (4,9,-2) becomes (4,-2), the inverse of xny for
        /// that plane.
        /// </summary>
        public static explicit operator Coord2(Coord3 coord)
        {
            return new Coord2(coord.x, coord.z);
        }

        public Coord2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Unity.Mathematics.int2(Coord2 coord)
        {
            return new Unity.Mathematics.int2(coord.x, coord.y);
        }

        public static implicit operator Coord2(Unity.Mathematics.int2 coord)
        {
            return new Coord2(coord.x, coord.y);
        }

        /// <summary>
        /// Greedy groups split on the last comma inside the parentheses, so "(3,-4)" from ToString
        /// parses back to (3,-4). With "(1,2,3)" the first group holds "1,2", and int.Parse throws
        /// FormatException.
        /// </summary>
        private static readonly Regex SERIALIZED_PATTERN = new Regex(@"\((.*),(.*)\)");

        public Coord2(Vector2 xy)
        {
            x = MathfX.LinearRoundToInt(xy.x);
            y = MathfX.LinearRoundToInt(xy.y);
        }

        public Coord2(string serialized)
        {
            // The pattern is unanchored, so text around the parentheses, as in "p(1,2)q", is
            // ignored; a null string makes IsMatch throw ArgumentNullException.
            if (!SERIALIZED_PATTERN.IsMatch(serialized))
            {
                throw new ArgumentException("Incorrect serialized coord string");
            }

            var match = SERIALIZED_PATTERN.Match(serialized);

            x = int.Parse(match.Groups[1].Value);
            y = int.Parse(match.Groups[2].Value);
        }

        public Vector2 ToVector()
        {
            return new Vector2(x, y);
        }

        public Coord2 WithX(int x)
        {
            return new Coord2(x, y);
        }

        public Coord2 WithY(int y)
        {
            return new Coord2(x, y);
        }

        /// <summary>
        /// xyn keeps y as y with z set to 0; xny moves y into z, matching the explicit Coord3 cast.
        /// </summary>
        public Coord3 xyn() => new Coord3(x, y, 0);
        public Coord3 xny() => new Coord3(x, 0, y);

        /// <summary>
        /// True when either axis is smaller, not both: (0,5) is inward of (1,1). OutwardOf is the
        /// mirror test, so (0,5) is also outward of (1,1).
        /// </summary>
        public bool InwardOf(Coord2 other)
        {
            return x < other.x || y < other.y;
        }

        public bool OutwardOf(Coord2 other)
        {
            return x > other.x || y > other.y;
        }

        /// <summary>
        /// Maps degrees to radians of 360 - angle, which turns clockwise: 90 becomes 1.5π, so right
        /// (1,0) rotates to down (0,-1).
        /// </summary>
        public Coord2 RotateEuler(float angle)
        {
            return RotateRadians((360 - angle) / 180 * Mathf.PI);
        }
        
        public Coord2 RotateEuler(float angle, Coord2 pivot)
        {
            return RotateRadians((360 - angle) / 180 * Mathf.PI, pivot);
        }

        public Coord2 RotateRadians(float angle, Coord2 pivot = default)
        {
            // Cos and sin are rounded to ints, so only quarter turns are exact; 45 degrees rounds
            // both to 1 and sends (1,0) to (1,1).
            var cos = (int) Mathf.Round(Mathf.Cos(angle));
            var sin = (int) Mathf.Round(Mathf.Sin(angle));

            // Subtracting the pivot first and adding it back afterward rotates around the pivot;
            // the default pivot rotates around the origin.
            var unoffsetX = x - pivot.x;
            var unoffsetY = y - pivot.y;

            return new Coord2(
                cos * unoffsetX - sin * unoffsetY + pivot.x,
                sin * unoffsetX + cos * unoffsetY + pivot.y
            );
        }

        public override string ToString()
        {
            return "(" + x + "," + y + ")";
        }

        public override int GetHashCode()
        {
            // Sums the components, so (1,2) and (2,1) hash alike; equal coords still hash equal.
            return x.GetHashCode() + y.GetHashCode();
        }

        public static float Distance(Coord2 a, Coord2 b)
        {
            // Euclidean distance in float: (0,0) to (3,4) gives 5.
            return Mathf.Sqrt(Mathf.Pow(a.x - b.x, 2) + Mathf.Pow(a.y - b.y, 2));
        }

        public static Coord2[] Range(Coord2 min, Coord2 max)
        {
            return Range(min.x, min.y, max.x, max.y);
        }

        /// <summary>
        /// Both bounds are inclusive, with x as the outer loop: (0,0) to (1,1) gives
        /// (0,0),(0,1),(1,0),(1,1). A min above max on any axis gives an empty array.
        /// </summary>
        public static Coord2[] Range(int minX, int minY, int maxX, int maxY)
        {
            var results = CollectionPool<List<Coord2>, Coord2>.Get();
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    results.Add(new Coord2(x, y));
                }
            }
            
            // Copied before release because the pool may hand the same list to another caller.
            var result = results.ToArray();
            CollectionPool<List<Coord2>, Coord2>.Release(results);
            return result;
        }

        public static Coord2 Min(Coord2 a, Coord2 b)
        {
            return new Coord2(
                Mathf.Min(
                    a.x,
                    b.x
                ),
                Mathf.Min(
                    a.y,
                    b.y
                )
            );
        }

        public static Coord2 Max(Coord2 a, Coord2 b)
        {
            return new Coord2(
                Mathf.Max(a.x, b.x),
                Mathf.Max(a.y, b.y)
            );
        }
    }
}
