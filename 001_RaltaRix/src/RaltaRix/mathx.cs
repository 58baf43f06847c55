using Unity.Mathematics;

namespace RaltaRix
{
    public static class mathx
    {
        /// <summary>
        /// Unclamped cycling modulo. <b>k</b> ∊ (–∞,∞), <b>n</b> ∊ [1,∞). Ensures <i>m = [0, n-1]</i>.
        /// </summary>
        public static int mod(int k, int n) => (k %= n) < 0 ? k + n : k;
        /// <summary>
        /// Each component is wrapped on its own with the same rule as the scalar mod.
        /// </summary>
        public static int2 mod(int2 k, int2 n) => new((k.x %= n.x) < 0 ? k.x + n.x : k.x, (k.y %= n.y) < 0 ? k.y + n.y : k.y);
        public static int3 mod(int3 k, int3 n) => new((k.x %= n.x) < 0 ? k.x + n.x : k.x, (k.y %= n.y) < 0 ? k.y + n.y : k.y, (k.z %= n.z) < 0 ? k.z + n.z : k.z);

        /// <summary>
        /// Signed diamond interpolator. <b>0</b> is right, <b>1</b> is forward, <b>2</b> is left, <b>3</b> is back.
        /// </summary>
        public static float deltaDiamondAngle(float from, float to)
        {
            var diff = to - from;
            // Folds the difference into [-2, 2), choosing the shorter way round; from 3.5 to 0.5
            // gives 1, not -3.
            return diff - (diff >= 2 ? 4 : 0) + (diff < -2 ? 4 : 0);
        }

        /// <summary>
        /// Signed diamond interpolator between two surface vectors by their angle.
        /// </summary>
        /// <param name="from">The surface vector to measure from.</param>
        /// <param name="to">The surface vector to measure to.</param>
        /// <returns>The signed diamond angle difference, in [<b>-2</b>, <b>+2</b>), where <b>1</b> is a quarter turn.</returns>
        public static float signedDiamondAngle(float2 from, float2 to)
        {
            var fromAngle = diamondAngle(from);
            var toAngle = diamondAngle(to);
            return deltaDiamondAngle(fromAngle, toAngle);
        }

        /// <summary>
        /// Convert octant vectors to a square (diamond) angle.
        /// [<b>0</b> at <b>(1,0)</b>, <b>1</b> at <b>(0,1)</b>, <b>2</b> at <b>(-1,0)</b> and <b>3</b> at <b>(0,-1)</b>]
        /// </summary>
        public static float diamondAngle(float2 vector)
        {
            // Is the nul vector
            if (vector.x == 0 && vector.y == 0)
                return float.NaN;

            // Up or right
            if (vector.y >= 0)
                return vector.x >= 0 ? vector.y / (vector.x + vector.y) : 1 - vector.x / (-vector.x + vector.y);
            // Down or left
            else
                return vector.x >= 0 ? 3 + vector.x / (vector.x - vector.y) : 2 - vector.y / (-vector.x - vector.y);
        }
    }
}
