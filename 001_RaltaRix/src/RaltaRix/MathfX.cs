/*
 * Float helpers for easing and snapping a value within a range, remapping between ranges,
 * quantizing a stick vector into four directions, and wrapping, centering and clamping Euler
 * angles. The snapping and normalizing helpers build on Remap, and the Euler helpers apply the
 * per-angle functions to each axis on its own.
 */
using UnityEngine;

namespace RaltaRix
{
    public static class MathfX
    {
        private const float QUADRANT_AXIS_LENGTH = 0.7071067f;

        public enum Directions
        {
            NONE,
            FORWARD,
            LEFT,
            BACKWARD,
            RIGHT
        }

        /// <summary>
        /// Hermite smoothstep: x is first normalized to 0..1 between the edges, then eased as
        /// 3t²-2t³. Example: edges (0,10) and x 2.5 give t 0.25, and 0.0625 × 2.5 = 0.15625.
        /// </summary>
        public static float TrueSmoothStep(Vector2 edges, float x)
        {
            x = Mathf.Clamp((x - edges.x) / (edges.y - edges.x), 0.0f, 1.0f);
            return x * x * (3.0f - 2.0f * x);
        }


        public static float TrueSmoothStep(float edge0, float edge1, float x)
        {
            x = Mathf.Clamp((x - edge0)/(edge1 - edge0), 0.0f, 1.0f);
            return x*x*(3.0f - 2.0f*x);
        }

        public static float SharpStep(Vector2 edges, float x)
        {
            if (edges.x == edges.y)
                return 0f;

            return Mathf.Clamp((x - edges.x) / (edges.y - edges.x), 0.0f, 1.0f);
        }

        public static float SharpStep(float edge0, float edge1, float x)
        {
            return Mathf.Clamp((x - edge0) / (edge1 - edge0), 0.0f, 1.0f);
        }

        /// <summary>
        /// Snaps value to a stepsize multiple.
        /// </summary>
        public static float FixedStep(float stepSize, float x)
        {
            // Rounds x to the nearest multiple of stepSize: 0.6 with step 0.25 gives 2.4, which
            // rounds to 2, times 0.25 = 0.5. A zero step returns x unchanged.
            if (stepSize != 0)
                return Mathf.RoundToInt(x / stepSize) * stepSize;
            else
                return x;
        }

        public static float FractionalStep(float min, float max, int divCount, float x)
        {
            if (divCount <= 0)
                return Mathf.Clamp(x, min, max);

            // A single snap point is the start of the range.
            if (divCount == 1)
                return min;

            x = Remap01(x, min, max);
            // divCount counts snap points including both ends. Example: 0..10 with 3 points snaps
            // 6 to 5.
            return Remap(Mathf.Round(x * (divCount - 1)) / (divCount - 1), 0f, 1f, min, max);
        }

        /// <summary>
        /// Maps value linearly from the old range to the new one, so 5 in 0..10 mapped into
        /// 100..200 gives 150. A zero-width old range returns newMin instead of dividing by zero.
        /// </summary>
        public static float Remap(float value, float oldMin, float oldMax, float newMin, float newMax, bool clamp = true)
        {
            if (oldMax == oldMin)
                return newMin;

            var coeff = (newMax - newMin) / (oldMax - oldMin);

            // Clamping keeps the result between newMin and newMax in either order.
            if (clamp)
                return Mathf.Clamp((value - oldMin) * coeff + newMin, Mathf.Min(newMin, newMax), Mathf.Max(newMin, newMax));
            else
                return (value - oldMin) * coeff + newMin;
        }

        public static float Remap(float value, Vector2 oldRange, Vector2 newRange, bool clamp = true)
            => Remap(value, oldRange.x, oldRange.y, newRange.x, newRange.y, clamp);

        public static float Remap01(float value, float start, float end, bool clamp = true)
            => Remap(value, start, end, 0f, 1f, clamp);

        public static float Remap01(float value, Vector2 oldRange, bool clamp = true)
            => Remap(value, oldRange.x, oldRange.y, 0f, 1f, clamp);

        /// Quadrant-quantized direction around a gamepad stick or other input device
        public static Directions DirQuadrant(Vector2 direction,
                                                    float deadzone = 0.01f,
                                                    float forward = 90f,
                                                    float backward = 90f)
        {
            var dir = direction.normalized;
            // The deadzone test uses the raw input length, not dir. A zero deadzone skips the
            // test.
            if (deadzone != 0f && direction.sqrMagnitude <= deadzone * deadzone) return Directions.NONE;

            // Get the X at which the axis lines cross the quadrant boundary
            float forwardX = forward == 90f
                ? QUADRANT_AXIS_LENGTH
                : Mathf.Cos(Mathf.Deg2Rad * (90f - forward * 0.5f));

            float backwardX = backward == 90f
                ? QUADRANT_AXIS_LENGTH
                : Mathf.Cos(Mathf.Deg2Rad * (90f - backward * 0.5f));
            
            // forward and backward are total cone widths in degrees around +y and -y; the default
            // of 90 gives a 45° half-angle. Example: forward 60 gives cos 60° = 0.5, so only |x| ≤
            // 0.5 counts as FORWARD. Anything outside both cones is split by the sign of x.
            return dir.y >= 0 && dir.x >= -forwardX && dir.x <= forwardX ? Directions.FORWARD :
                   dir.y <  0 && dir.x >= -backwardX && dir.x <= backwardX ? Directions.BACKWARD :
                   dir.x < 0 ? Directions.LEFT : Directions.RIGHT;
        }

        public static float WrapAngle(float angle) => Mathf.Repeat(angle, 360f);
        public static Vector3 WrapEuler(Vector3 euler)
        {
            euler.x = WrapAngle(euler.x);
            euler.y = WrapAngle(euler.y);
            euler.z = WrapAngle(euler.z);
            return euler;
        }

        /// <summary>
        /// Maps to (-180, 180]: 270 becomes -90, while 180 stays 180.
        /// </summary>
        public static float CenterAngle(float angle)
        {
            angle = WrapAngle(angle);
            return angle - (angle > 180f ? 360 : 0);
        }
        public static Vector3 CenterEuler(Vector3 euler)
        {
            euler.x = CenterAngle(euler.x);
            euler.y = CenterAngle(euler.y);
            euler.z = CenterAngle(euler.z);
            return euler;
        }
        /// <summary>
        /// Clamps an angle, possibly wrapped to 0..360, against limits that may straddle 0 or
        /// exceed 360 by first shifting it one turn into the limits' frame.
        /// </summary>
        private static float ClampAngle(float angle, float min, float max)
        {
            // Example: with limits -30..30, angle 350 shifts to -10, which is inside. If still
            // outside, the nearer limit by shortest arc wins: 200 shifts to -160, which is 130°
            // from -30 and 170° from 30, so the result is -30.
            if (min < 0 && max > 0 && (angle > max || angle < min))
            {
                angle -= 360f;
                
                if (angle > max || angle < min)
                    return Mathf.Abs(Mathf.DeltaAngle(angle, min))
                            < Mathf.Abs(Mathf.DeltaAngle(angle, max))
                                ? min : max;
            }

            if (min > 0 && (angle > max || angle < min))
            {
                angle += 360f;
                if (angle > max || angle < min)
                    return Mathf.Abs(Mathf.DeltaAngle(angle, min))
                            < Mathf.Abs(Mathf.DeltaAngle(angle, max))
                                ? min : max;
            }

            if (angle < min)
                return min;

            if (angle > max)
                return max;

            return angle;
        }

        public static Vector3 ClampEuler(Vector3 euler, Vector3 min, Vector3 max)
        {
            euler.x = ClampAngle(euler.x, min.x, max.x);
            euler.y = ClampAngle(euler.y, min.y, max.y);
            euler.z = ClampAngle(euler.z, min.z, max.z);
            return euler;
        }

        /// <summary>
        /// Floored modulo, so the result takes the sign of m: Modulo(-1, 3) = -1 - 3 × floor(-0.33)
        /// = 2. An m of 0 yields NaN.
        /// </summary>
        public static float Modulo(float x, float m)
            => x - m * Mathf.Floor(x / m);

        /// <summary>
        /// Adds m back to negative remainders: -7 % 3 is -1, which is returned as 2. An m of 0
        /// throws DivideByZeroException.
        /// </summary>
        public static int Modulo(int x, int m)
        {
            var r = x % m;
            return r < 0 ? r + m : r;
        }

        public static int Repeat(int i, int length)
            => Modulo(i, length);
        /// <summary>
        /// Halves always round up: 2.5 gives 3 and -2.5 gives -2.
        /// </summary>
        public static int LinearRoundToInt(float value)
            => (int)Mathf.Floor(value + 0.5f); // Linear-to-linear rounding method, faster than doing Mathf.RoundToInt
    }
}
