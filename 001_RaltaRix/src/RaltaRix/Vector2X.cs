using UnityEngine;
using System;

namespace RaltaRix
{
    public static class Vector2X
    {
        /// <summary>
        /// Divides a by b element-wise; a zero component in b yields infinity or NaN in that axis,
        /// with no guard.
        /// </summary>
        public static Vector2 ScaleRatio(Vector2 a, Vector2 b) => new Vector2(a.x / b.x, a.y / b.y);
        /// <summary>
        /// Component-wise reciprocal, e.g. (2, 4) becomes (0.5, 0.25); a zero component gives
        /// infinity.
        /// </summary>
        public static Vector2 ScaleInverse(Vector2 a) => new Vector2(1 / a.x, 1 / a.y);

        /// <summary>
        /// Divides vector by a scale vector element-wise
        /// </summary>
        public static Vector2 InverseScale(Vector2 vector, Vector2 scale) => new Vector2(vector.x / scale.x, vector.y / scale.y);

        /// <summary>
        /// Divides vector by a scale vector element-wise
        /// </summary>
        public static Vector2 InverseScaledBy(this Vector2 vector, Vector2 scale) => InverseScale(vector, scale);

        /// <summary>
        /// Divides vector by a scale vector element-wise
        /// </summary>
        public static Vector2 InverseScaledBy(this Vector2 vector, float x, float y) => InverseScale(vector, new Vector2(x, y));

        /// <summary>
        /// Clamp a vector to a min/max vector element-wise
        /// </summary>
        public static Vector2 Clamp(Vector2 value, Vector2 min, Vector2 max) => 
            new Vector2(Mathf.Clamp(value.x, min.x, max.x), Mathf.Clamp(value.y, min.y, max.y));

        /// <summary>
        /// Rotates a 2D vector by a given angle in degrees clockwise, centered around origin.
        /// </summary>
        public static Vector2 Rotate(this Vector2 vector, float angle)
        {
            // Negating the angle turns the standard counter-clockwise rotation into clockwise,
            // e.g. rotating (1, 0) by 90 gives (0, -1).
            var radian = angle * Mathf.Deg2Rad * -1;
            var sin = Mathf.Sin(radian);
            var cos = Mathf.Cos(radian);
            var ox = vector.x;
            var oy = vector.y;
            
            return new Vector2( cos * ox - sin * oy, sin * ox + cos * oy);
        }

        /// <summary>
        /// Offsets a vector by distance and angle
        /// </summary>
        public static Vector2 PolarOffset(Vector2 origin, float distance, float angle)
        {
            // The angle is in degrees, measured counter-clockwise from +X, e.g. distance 2 at 90
            // degrees from (0, 0) gives (0, 2).
            float newX = origin.x + distance * Mathf.Cos(angle * Mathf.Deg2Rad);
            float newY = origin.y + distance * Mathf.Sin(angle * Mathf.Deg2Rad);
            return new Vector2(newX, newY);
        }

        /// <summary>
        ///  Offsets a vector by distance and angle
        /// </summary>
        public static Vector2 WithPolarOffset(this Vector2 origin, float distance, float angle) => PolarOffset(origin, distance, angle);
        
        /// <summary>
        /// Scales each element of a vector by another vector element-wise 
        /// </summary>
        public static Vector2 ScaledBy(this Vector2 vector, Vector2 scale) => Vector2.Scale(vector, scale);

        /// <summary>
        /// Scales each element of a vector by another vector element-wise 
        /// </summary>
        public static Vector2 ScaledBy(this Vector2 vector, float x, float y) => Vector2.Scale(vector, new Vector2(x, y));

        /// <summary>
        /// Converts a 2D vector to a 3D vector assuming 2D top-down XY space. Use .xyn switch for other cases.
        /// </summary>
        [Obsolete("Use the .xyn swizzle method")]
        public static Vector3 ToVector3(this Vector2 v) => new Vector3(v.x, v.y, 0);


        /// <summary>
        /// Unlisted swizzle values fall through to Vector3.zero rather than throwing.
        /// </summary>
        public static Vector3 Swizzle(this Vector2 v, Swizzle3 swizzle)
        {
            switch (swizzle)
            {
                case Swizzle3.XYN: return new Vector3(v.x, v.y, 0);
                case Swizzle3.XNY: return new Vector3(v.x, 0, v.y);
                default: return Vector3.zero;
            }
        }

        /// <summary>
        /// Unlisted values, including a Z request on a 2D vector, return 0.
        /// </summary>
        public static float Swizzle(this Vector2 v, Swizzle1 swizzle)
        {
            switch (swizzle)
            {
                case Swizzle1.X: return v.x;
                case Swizzle1.Y: return v.y;
                default: return 0;
            }
        }

        public static Vector3 xyn(this Vector2 v) => new Vector3(v.x, v.y, 0);
        public static Vector3 xny(this Vector2 v) => new Vector3(v.x, 0, v.y);
        public static Vector3 nxy(this Vector2 v) => new Vector3(0, v.x, v.y);

        /// <summary>
        /// Fixed three decimals, unlike the default Vector2 formatting, so small differences stay
        /// visible in logs.
        /// </summary>
        public static string ToPreciseString(this Vector2 v) => $"({v.x.ToString("F3")}, {v.y.ToString("F3")})";

        /// <summary>
        /// v is a struct copy, so Set changes only the returned value and never the caller's
        /// vector.
        /// </summary>
        public static Vector2 WithX(this Vector2 v, float x)
        {
            v.Set(x,v.y);
            return v;
        }  
        
        public static Vector2 WithY(this Vector2 v, float y)
        {
            v.Set(v.x, y);
            return v;
        }

        /// <summary>
        /// Ties go to the Y axis, e.g. (3, -3) gives (0, -1); a zero vector normalizes to zero.
        /// </summary>
        public static Vector2 ClosestAxis(this Vector2 v)
        {
            if (Mathf.Abs(v.x) <= Mathf.Abs(v.y))
                return v.WithX(0).normalized;
            else
                return v.WithY(0).normalized;
        }
    }

}
