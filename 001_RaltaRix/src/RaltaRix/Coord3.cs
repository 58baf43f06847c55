/*
 * Integer 3D grid coordinate that mirrors Coord2: component-wise arithmetic, lexicographic x-y-z
 * ordering, equality, and conversions to Vector3Int, Vector3, int3 and Coord2. Float results round
 * back through MathfX.LinearRoundToInt. Unlike Coord2, Range is a lazy iterator, and the comparer
 * hash delegates to the summed GetHashCode override.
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
    public struct Coord3 : IArithmetic<Coord3>, IComparable<Coord3>, IEquatable<Coord3>, IEqualityComparer<Coord3>
    {
        public int x;
        public int y;
        public int z;

        public static Coord3 zero => new Coord3(0, 0, 0);
        public static Coord3 one => new Coord3(1, 1, 1);
        public static Coord3 right => new Coord3(1, 0, 0);
        public static Coord3 left => new Coord3(-1, 0, 0);
        public static Coord3 up => new Coord3(0, 1, 0);
        public static Coord3 down => new Coord3(0, -1, 0);
        public static Coord3 forward => new Coord3(0, 0, 1);
        public static Coord3 back => new Coord3(0, 0, -1);

        /// <summary>
        /// Instance properties, so they are read from a value such as Coord3.zero.MaxValue.
        /// </summary>
        public Coord3 MinValue => new Coord3(Int32.MinValue, Int32.MinValue, Int32.MinValue);

        public Coord3 MaxValue => new Coord3(Int32.MaxValue, Int32.MaxValue, Int32.MaxValue);

        public bool LT(Coord3 other)
        {
            return CompareTo(other) < 0;
        }

        public bool GT(Coord3 other)
        {
            return CompareTo(other) > 0;
        }

        public bool LTE(Coord3 other)
        {
            return CompareTo(other) <= 0;
        }

        public bool GTE(Coord3 other)
        {
            return CompareTo(other) >= 0;
        }

        public Coord3 ADD(Coord3 other)
        {
            return new Coord3(
                x + other.x,
                y + other.y,
                z + other.z
            );
        }

        public Coord3 SUB(Coord3 other)
        {
            return new Coord3(
                x - other.x,
                y - other.y,
                z - other.z
            );
        }

        public bool Equals(Coord3 other)
        {
            return x == other.x && y == other.y && z == other.z;
        }

        public override bool Equals(object obj)
        {
            // ValueType.Equals(null) is false, so a null object never equals a Coord3.
            if (obj == null) return base.Equals(null);

            if (obj is Coord3)
            {
                var other = (Coord3) obj;
                return Equals(other);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Lexicographic: x decides, then y, then z, so (0,9,9) &lt; (1,0,0) and (1,2,3) &lt;
        /// (1,2,4).
        /// </summary>
        public int CompareTo(Coord3 other)
        {
            var xComp = x.CompareTo(other.x);

            if (xComp != 0)
            {
                return xComp;
            }
            else
            {
                var yComp = y.CompareTo(other.y);

                if (yComp != 0)
                {
                    return yComp;
                }
                else
                {
                    return z.CompareTo(other.z);
                }
            }
        }

        /// <summary>
        /// The parameter names x and y shadow the fields here; both are whole Coord3 values.
        /// </summary>
        public bool Equals(Coord3 x, Coord3 y)
        {
            return x.Equals(y);
        }

        /// <summary>
        /// Delegates to the summed override, so this comparer and object hashing agree for every
        /// value.
        /// </summary>
        public int GetHashCode(Coord3 obj)
        {
            return obj.GetHashCode();
        }

        public static Coord3 operator +(Coord3 c1, Coord3 c2)
        {
            return c1.ADD(c2);
        }

        public static Coord3 operator -(Coord3 c1, Coord3 c2)
        {
            return c1.SUB(c2);
        }

        public static bool operator <(Coord3 c1, Coord3 c2)
        {
            return c1.LT(c2);
        }

        public static bool operator <=(Coord3 c1, Coord3 c2)
        {
            return c1.LTE(c2);
        }

        public static bool operator >(Coord3 c1, Coord3 c2)
        {
            return c1.GT(c2);
        }

        public static bool operator >=(Coord3 c1, Coord3 c2)
        {
            return c1.GTE(c2);
        }

        public static bool operator ==(Coord3 c1, Coord3 c2)
        {
            return c1.Equals(c2);
        }

        public static bool operator !=(Coord3 c1, Coord3 c2)
        {
            return !c1.Equals(c2);
        }

        /// <summary>
        /// Each axis is scaled as a float and rounded on its own, so (1,2,3) * 0.5f passes 0.5, 1
        /// and 1.5 to MathfX.LinearRoundToInt.
        /// </summary>
        public static Coord3 operator *(Coord3 c1, float scale)
        {
            return new Coord3(
                MathfX.LinearRoundToInt(c1.x * scale),
                MathfX.LinearRoundToInt(c1.y * scale),
                MathfX.LinearRoundToInt(c1.z * scale)
            );
        }

        public static Coord3 operator /(Coord3 c1, float scale)
        {
            return new Coord3(
                MathfX.LinearRoundToInt(c1.x / scale),
                MathfX.LinearRoundToInt(c1.y / scale),
                MathfX.LinearRoundToInt(c1.z / scale)
            );
        }

        /// <summary>
        /// These are int products, so any overflow happens in int before MathfX sees the value.
        /// </summary>
        public static Coord3 operator *(Coord3 c1, Coord3 c2)
        {
            return new Coord3(
                MathfX.LinearRoundToInt(c1.x * c2.x),
                MathfX.LinearRoundToInt(c1.y * c2.y),
                MathfX.LinearRoundToInt(c1.z * c2.z)
            );
        }

        /// <summary>
        /// Integer division runs before rounding: (7,8,9)/(2,2,2) feeds 3, 4 and 4. Any zero
        /// component in c2 throws DivideByZeroException.
        /// </summary>
        public static Coord3 operator /(Coord3 c1, Coord3 c2)
        {
            return new Coord3(
                MathfX.LinearRoundToInt(c1.x / c2.x),
                MathfX.LinearRoundToInt(c1.y / c2.y),
                MathfX.LinearRoundToInt(c1.z / c2.z)
            );
        }

        /// <summary>
        /// The Vector3Int conversions are implicit because they copy ints without rounding.
        /// </summary>
        public static implicit operator Vector3Int(Coord3 coord)
        {
            return new Vector3Int(coord.x, coord.y, coord.z);
        }

        public static implicit operator Coord3(Vector3Int coord)
        {
            return new Coord3(coord.x, coord.y, coord.z);
        }

        public static explicit operator Vector3(Coord3 coord)
        {
            return new Vector3(coord.x, coord.y, coord.z);
        }

        /// <summary>
        /// Explicit because each float component is rounded through MathfX.
        /// </summary>
        public static explicit operator Coord3(Vector3 vector)
        {
            return new Coord3(vector);
        }

        /// <summary>
        /// Places Coord2.y on z and sets y to 0, so (4,-2) becomes (4,0,-2); Coord2's cast from
        /// Coord3 reads x and z back.
        /// </summary>
        public static explicit operator Coord3(Coord2 coord)
        {
            return new Coord3(coord.x, 0, coord.y);
        }

        public Coord3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Unity.Mathematics.int3(Coord3 coord)
        {
            return new Unity.Mathematics.int3(coord.x, coord.y, coord.z);
        }

        public static implicit operator Coord3(Unity.Mathematics.int3 coord)
        {
            return new Coord3(coord.x, coord.y, coord.z);
        }

        /// <summary>
        /// Greedy groups leave the last two commas for the second and third captures, so "(1,2,3)"
        /// parses to 1, 2, 3. With four numbers the first group holds "1,2", and int.Parse throws
        /// FormatException.
        /// </summary>
        private static Regex SERIALIZED_PATTERN = new Regex(@"\((.*),(.*),(.*)\)");

        public Coord3(Vector3 xyz)
        {
            x = MathfX.LinearRoundToInt(xyz.x);
            y = MathfX.LinearRoundToInt(xyz.y);
            z = MathfX.LinearRoundToInt(xyz.z);
        }

        public Coord3(string serialized)
        {
            // Unanchored match, so surrounding text is ignored; a null string throws
            // ArgumentNullException in IsMatch.
            if (!SERIALIZED_PATTERN.IsMatch(serialized))
            {
                throw new ArgumentException("Incorrect serialized coord string");
            }

            var match = SERIALIZED_PATTERN.Match(serialized);

            x = int.Parse(match.Groups[1].Value);
            y = int.Parse(match.Groups[2].Value);
            z = int.Parse(match.Groups[3].Value);
        }

        public Vector3 ToVector()
        {
            return new Vector3(x, y, z);
        }

        public Coord3 WithX(int x)
        {
            return new Coord3(x, y, z);
        }

        /// <summary>
        /// The parameter shadows the field, so the new value lands in y while x and z are kept.
        /// </summary>
        public Coord3 WithY(int y)
        {
            return new Coord3(x, y, z);
        }

        public Coord3 WithZ(int z)
        {
            return new Coord3(x, y, z);
        }

        /// <summary>
        /// Projections keep the two named axes in order: (1,2,3).xz() is (1,3).
        /// </summary>
        public Coord2 xy() => new Coord2(x, y);
        public Coord2 xz() => new Coord2(x, z);
        public Coord2 yz() => new Coord2(y, z);

        /// <summary>
        /// True if any single axis is smaller, so (5,5,0) is inward of (1,1,1) even though it is
        /// larger on two axes. OutwardOf is the any-axis-larger mirror.
        /// </summary>
        public bool InwardOf(Coord3 other)
        {
            return x < other.x || y < other.y || z < other.z;
        }

        public bool OutwardOf(Coord3 other)
        {
            return x > other.x || y > other.y || z > other.z;
        }

        public override string ToString()
        {
            return "(" + x + "," + y + "," + z + ")";
        }

        public override int GetHashCode()
        {
            // Sum of components, so any permutation, such as (1,2,3) and (3,2,1), hashes to 6.
            return x.GetHashCode() + y.GetHashCode() + z.GetHashCode();
        }

        public static float Distance(Coord3 a, Coord3 b)
        {
            // Euclidean: (0,0,0) to (2,3,6) gives 7.
            return Mathf.Sqrt(Mathf.Pow(a.x - b.x, 2) + Mathf.Pow(a.y - b.y, 2) + Mathf.Pow(a.z - b.z, 2));
        }

        /// <summary>
        /// Deferred: nothing is produced until enumeration, and each enumeration reruns the loops.
        /// Bounds are inclusive with z varying fastest, so (0,0,0) to (0,1,1) yields
        /// (0,0,0),(0,0,1),(0,1,0),(0,1,1). A min above max on any axis yields nothing.
        /// </summary>
        public static IEnumerable<Coord3> Range(Coord3 min, Coord3 max)
        {
            for (int x = min.x; x <= max.x; x++)
            {
                for (int y = min.y; y <= max.y; y++)
                {
                    for (int z = min.z; z <= max.z; z++)
                    {
                        yield return new Coord3(x, y, z);
                    }
                }
            }
        }

        /// <summary>
        /// Component-wise, so the result can combine axes from both inputs: Min((1,5,2),(3,0,4)) is
        /// (1,0,2).
        /// </summary>
        public static Coord3 Min(Coord3 a, Coord3 b)
        {
            return new Coord3(
                Mathf.Min(
                    a.x,
                    b.x
                ),
                Mathf.Min(
                    a.y,
                    b.y
                ),
                Mathf.Min(
                    a.z,
                    b.z
                )
            );
        }

        /// <summary>
        /// Max((1,5,2),(3,0,4)) is (3,5,4), taking each axis separately.
        /// </summary>
        public static Coord3 Max(Coord3 a, Coord3 b)
        {
            return new Coord3(
                Mathf.Max(
                    a.x,
                    b.x
                ),
                Mathf.Max(
                    a.y,
                    b.y
                ),
                Mathf.Max(
                    a.z,
                    b.z
                )
            );
        }
    }
}
