using UnityEngine;
using System;

namespace RaltaRix
{
    public static class Vector3X
    {
        /// <summary>
        /// Divides vector by a scale vector element-wise
        /// </summary>
        public static Vector3 InverseScale(Vector3 vector, Vector3 scale) => new Vector3(vector.x / scale.x, vector.y / scale.y, vector.z / scale.z);

        /// <summary>
        /// Divides vector by a scale vector element-wise
        /// </summary>
        public static Vector3 InverseScaledBy(this Vector3 vector, Vector3 scale) => InverseScale(vector, scale);

        /// <summary>
        /// Scales each element of a vector by another vector element-wise 
        /// </summary>
        public static Vector3 ScaledBy(this Vector3 vector, Vector3 scale) => Vector3.Scale(vector, scale);

        /// <summary>
        /// Scales each element of a vector by another vector element-wise 
        /// </summary>
        public static Vector3 ScaledBy(this Vector3 vector, float x, float y, float z) => Vector3.Scale(vector, new Vector3(x, y, z));

        /// <summary>
        /// Clamp a vector to a min/max vector element-wise
        /// </summary>
        public static Vector3 Clamp(Vector3 value, Vector3 min, Vector3 max) => 
            new Vector3(Mathf.Clamp(value.x, min.x, max.x), Mathf.Clamp(value.y, min.y, max.y), Mathf.Clamp(value.z, min.z, max.z));

        /// <summary>
        /// Projects a vector onto a plane
        /// </summary>
        [Obsolete("Use the ProjectDirectionOnPlane extension method")]
        public static Vector3 ProjectOnPlane(Vector3 vector, Plane plane) => ProjectOnPlane(vector, plane.normal);

        /// <summary>
        /// Projects a vector onto a plane defined by a normal orthogonal to the plane.
        /// </summary>
        [Obsolete("Use the ProjectDirectionOnPlane extension method")]
        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 normal) => vector - (Vector3.Dot(vector, normal.normalized)) * normal.normalized;

        /// <summary>
        /// Projects a point onto a plane
        /// </summary>
        public static Vector3 ProjectPointOnPlane(this Vector3 point, Plane plane) =>
            point - Vector3.Dot(plane.normal.normalized, point + (plane.normal.normalized * plane.distance)) * plane.normal.normalized;

        /// <summary>
        /// Projects a point onto a plane defined by origin (some point on the plane) and a normal orthogonal to the plane.
        /// </summary>
        public static Vector3 ProjectPointOnPlane(this Vector3 point, Vector3 origin, Vector3 normal) =>
            point - Vector3.Dot(normal.normalized, point - origin) * normal.normalized;
        
        /// <summary>
        /// Projects a direction onto a plane
        /// </summary>
        public static Vector3 ProjectDirectionOnPlane(this Vector3 direction, Plane plane) =>
            direction - Vector3.Dot(plane.normal.normalized, direction) * plane.normal.normalized;

        /// <summary>
        /// Projects a direction onto a plane defined by a normal orthogonal to the plane.
        /// </summary>
        public static Vector3 ProjectDirectionOnPlane(this Vector3 direction, Vector3 normal) => direction - (Vector3.Dot(direction, normal.normalized)) * normal.normalized;

        /// <summary>
        /// Projects a point onto a ray.
        /// </summary>
        public static Vector3 ProjectPointOnRay(this Vector3 point, Vector3 rayOrigin, Vector3 rayDirection) => rayOrigin + rayDirection.normalized * Vector3.Dot((point - rayOrigin), rayDirection.normalized);

        /// <summary>
        /// Projects a point onto a line defined by two points the line should pass through. 
        /// </summary>
        public static Vector3 ProjectPointOnLine(this Vector3 point, Vector3 linePointA, Vector3 linePointB) => point.ProjectPointOnRay(linePointA, linePointB - linePointA);

        /// <summary>
        /// Projects a point onto a segment defined by its end points
        /// </summary>
        public static Vector3 ProjectPointOnSegment(this Vector3 point, Vector3 segmentPointA, Vector3 segmentPointB) {
            // Clamped projection: the parameter stays in 0..1 along the segment, with the ends
            // returned directly.
            Vector3 segment = segmentPointB - segmentPointA; 
            float projection = Vector3.Dot(point - segmentPointA, segment);
            // Points behind A snap to A; this also catches a zero-length segment, because the dot
            // product is then 0.
            if (projection <= 0f) { return segmentPointA; } 
            float lengthSquared = segment.sqrMagnitude;
            // Comparing against the squared length avoids a square root, e.g. with segment (4, 0,
            // 0) the length squared is 16, so a projection of 8 maps to the midpoint.
            if (projection >= lengthSquared) { return segmentPointB; }
            return segmentPointA + segment * (projection / lengthSquared);
        }

        [Obsolete("Use the .xy swizzle method")]
        public static Vector2 ToVector2(this Vector3 v) => new Vector2(v.x, v.y);

        /// <summary>
        /// Unlisted swizzle values return Vector2.zero.
        /// </summary>
        public static Vector2 Swizzle(this Vector3 v, Swizzle2 swizzle)
        {
            switch (swizzle)
            {
                case Swizzle2.XY: return new Vector2(v.x, v.y);
                case Swizzle2.XZ: return new Vector2(v.x, v.z);
                case Swizzle2.YZ: return new Vector2(v.y, v.z);
                default: return Vector2.zero;
            }
        }
        
        /// <summary>
        /// Unlisted values return 0.
        /// </summary>
        public static float Swizzle(this Vector3 v, Swizzle1 swizzle)
        {
            switch (swizzle)
            {
                case Swizzle1.X: return v.x;
                case Swizzle1.Y: return v.y;
                case Swizzle1.Z: return v.z;
                default: return 0;
            }
        }
        
        public static Vector2 xy(this Vector3 v) => new Vector2(v.x, v.y);
        public static Vector2 xz(this Vector3 v) => new Vector2(v.x, v.z);
        public static Vector2 yz(this Vector3 v) => new Vector2(v.y, v.z);
        
        /// <summary>
        /// The w of 1 makes the point pick up translation when multiplied by a 4x4 matrix.
        /// </summary>
        public static Vector4 xyz1(this Vector3 v) => new Vector4(v.x, v.y, v.z, 1);

        public static string ToPreciseString(this Vector3 v) => $"({v.x.ToString("F3")}, {v.y.ToString("F3")}, {v.z.ToString("F3")})";

        /// <summary>
        /// Works on a struct copy; the caller's vector is untouched.
        /// </summary>
        public static Vector3 WithX(this Vector3 v, float x)
        {
            v.Set(x, v.y, v.z);
            return v;
        }
        
        public static Vector3 WithY(this Vector3 v, float y)
        {
            v.Set(v.x, y, v.z);
            return v;
        }
        
        public static Vector3 WithZ(this Vector3 v, float z)
        {
            v.Set(v.x, v.y, z);
            return v;
        }

        /// <summary>
        /// Returns true if the given position is closer to this position than the distance
        /// </summary>
        public static bool CloserThan(this Vector3 pointA, Vector3 pointB, float distance) => Vector3.SqrMagnitude(pointA - pointB) < distance * distance;
    
        /// <summary>
        /// Returns true if the given position is further from this position than the distance
        /// </summary>
        public static bool FurtherThan(this Vector3 pointA, Vector3 pointB, float distance) => Vector3.SqrMagnitude(pointA - pointB) > distance * distance;
    }
}
