/*
 * Position and rotation pair without scale, convertible to and from Transforms, vectors and
 * unit-scale TRS matrices. PivotExtensions applies a matrix to a Pivot, and ConnectionMatrix
 * builds the matrix that carries one pivot onto another.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.Serialization;

namespace RaltaRix
{
    public static class PivotExtensions
    {
        public static Pivot MultiplyPivot3x4(this Matrix4x4 matrix, Pivot pivot)
        {
            var pos = matrix.MultiplyPoint3x4(pivot.position);
            // The matrix rotation goes on the left, so the matrix's turn applies after the pivot's
            // own; position uses the full matrix, scale included.
            var rot = matrix.rotation * pivot.rotation;

            return new Pivot(pos, rot);
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Pivot
    {
        public static Pivot identity => new Pivot(Vector3.zero, Quaternion.identity);

        /// <summary>
        /// Multiplies at by the inverse of by, so applying the result to by yields at. With by at
        /// (1,0,0) and at at (0,2,0), both unrotated, the result is a translation of (-1,2,0).
        /// </summary>
        public static Matrix4x4 ConnectionMatrix(Pivot at, Pivot by)
        {
            var atMatrix = Matrix4x4.TRS( at.position, at.rotation, Vector3.one);
            var byMatrix = Matrix4x4.TRS( by.position, by.rotation, Vector3.one).inverse;
            return atMatrix * byMatrix;
        }

        public Pivot(Vector3 position)
        {
            this.position = position;
            rotation = Quaternion.identity;
        }

        public Pivot(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Pivot(Transform transform)
        {
            // Null gives identity; Unity's overloaded == also treats a destroyed Transform as
            // null.
            if (transform == null)
            {
                position = Vector3.zero;
                rotation = Quaternion.identity;
            }
            else
            {
                position = transform.position;
                rotation = transform.rotation;
            }
        }

        public Pivot(Matrix4x4 trs)
        {
            // Transforming the origin reads the matrix's translation column.
            position = trs.MultiplyPoint3x4(Vector3.zero);
            rotation = trs.rotation;
        }

        public Pivot(Vector3 position, Vector3 forward) : this(position, forward, Vector3.up)
        {
        }

        public Pivot(Vector3 position, Vector3 forward, Vector3 upwards)
        {
            // A zero forward is replaced so that LookRotation never gets a zero vector.
            if (forward == Vector3.zero)
            {
                forward = Vector3.forward;
            }

            this.position = position;
            rotation = Quaternion.LookRotation(forward, upwards);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 back => rotation * Vector3.back;
        public Vector3 left => rotation * Vector3.left;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 down => rotation * Vector3.down;

        /// <summary>
        /// Moves along the pivot's own forward and keeps the rotation; a negative distance moves
        /// back.
        /// </summary>
        public Pivot Nudged(float distance)
        {
            return new Pivot(position + forward * distance, rotation);
        }

        public override string ToString()
        {
            return "[" + position + "/" + rotation + "]";
        }

        public static implicit operator Pivot(Transform transform)
        {
            return new Pivot(transform);
        }

        public static implicit operator Pivot(Vector3 position)
        {
            return new Pivot(position);
        }

        public static implicit operator Vector3(Pivot pivot)
        {
            return pivot.position;
        }

        public static implicit operator Quaternion(Pivot pivot)
        {
            return pivot.rotation;
        }

        public static Pivot FromTRS(Matrix4x4 trs)
        {
            // Same result as the Matrix4x4 constructor: the identity pivot's origin and the matrix
            // rotation.
            return trs.MultiplyPivot3x4(Pivot.identity);
        }

        public static Matrix4x4 ToTRS(Pivot pivot)
        {
            // SetTRS fills every element; scale stays one.
            Matrix4x4 trs = default;
            trs.SetTRS(pivot.position, pivot.rotation, Vector3.one);
            return trs;
        }

        public Pivot ZFlipped()
        {
            // Right-multiplying turns about the pivot's own up axis, so forward becomes back and
            // left becomes right.
            return new Pivot(
                position,
                rotation * Quaternion.AngleAxis(180, Vector3.up)
            );
        }

        public Matrix4x4 ToTRS()
        {
            Matrix4x4 trs = default;
            trs.SetTRS(position, rotation, Vector3.one);
            return trs;
        }

        /// <summary>
        /// With sequential layout, position precedes rotation in memory, following this declaration
        /// order.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;
    }
}
