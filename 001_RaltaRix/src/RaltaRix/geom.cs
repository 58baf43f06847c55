/*
 * Planar geometry on float2: closest point on a segment, line and segment intersection, and
 * angular matching of two point sets around a center. The radialMatch overloads share one nested
 * search over List or array inputs. The public inner and outer wrappers only choose which set is
 * searched from and which index map is filled.
 */
using Unity.Mathematics;
using System.Collections.Generic;
using static Unity.Mathematics.math;

namespace RaltaRix
{
    public static class geom
    {
        /// <summary>
        /// Projects point onto the segment with t = dot(point - segment1, d) / dot(d, d), where d
        /// is the segment direction. When t falls outside 0..1 the result snaps to an endpoint,
        /// while normalized keeps the unclamped t. Example: segment (0,0)-(2,0) and point (3,1)
        /// give t = 6/4 = 1.5, so (2,0) is returned with sqrDistance 2 and normalized 1.5.
        /// </summary>
        public static float2 segmentProjection(float2 segment1, float2 segment2, float2 point, out float normalized, out float sqrDistance)
        {
            float vecX = segment2.x - segment1.x;
            float vecY = segment2.y - segment1.y;

            // A zero-length segment would divide by zero, so it returns segment1, reports
            // normalized 0.5 and the squared distance to that point.
            if (vecX == 0 && vecY == 0)
            {
                vecX = point.x - segment1.x;
                vecY = point.y - segment1.y;
                normalized = 0.5f;
                sqrDistance = vecX * vecX + vecY * vecY;
                return segment1;
            }

            normalized = ((point.x - segment1.x) * vecX + (point.y - segment1.y) * vecY) / (vecX * vecX + vecY * vecY);

            if (normalized < 0)
            {
                vecX = point.x - segment1.x;
                vecY = point.y - segment1.y;
                sqrDistance = vecX * vecX + vecY * vecY;
                return new float2(segment1.x, segment1.y);
            }
            else if (normalized > 1)
            {
                vecX = point.x - segment2.x;
                vecY = point.y - segment2.y;
                sqrDistance = vecX * vecX + vecY * vecY;
                return new float2(segment2.x, segment2.y);
            }
            else
            {
                // Example: point (1,1) on the segment (0,0)-(2,0) gives t 0.5, projection (1,0)
                // and sqrDistance 1.
                float2 proj = new(segment1.x + normalized * vecX, segment1.y + normalized * vecY);
                vecX = point.x - proj.x;
                vecY = point.y - proj.y;
                sqrDistance = vecX * vecX + vecY * vecY;
                return proj;
            }
        }

        /// <summary>
        /// line or segment intersection, returns the point at the line, additionally closestA is the closest
        /// point on segment A and closestB the closest point on segment B (bool indicates segment-segment collision).
        /// If lines or segments are parallel the result is NaN both lines and segments are false and both closes
        /// points are NaN
        /// </summary>
        /// <param name="pA1">segment 1 line point a</param>
        /// <param name="pA2">segment 1 line point b</param>
        /// <param name="pB1">segment 2 line point a</param>
        /// <param name="pB2">segment 2 line point b</param>
        /// <param name="lines">lines intersect as infinite lines</param>
        /// <param name="segments">segment intersect, touching counts as intersection</param>
        /// <param name="closestA">closest point to intersection on segment A</param>
        /// <param name="closestB">closest point to intersection on segment B</param>
        public static float2 intersection(float2 pA1, float2 pA2, float2 pB1, float2 pB2,
            out bool lines, out bool segments, out float2 closestA, out float2 closestB)
        {
            float deltaA0 = pA2.x - pA1.x;
            float deltaA1 = pA2.y - pA1.y;
            float deltaB0 = pB2.x - pB1.x;
            float deltaB1 = pB2.y - pB1.y;
            // div is the 2D cross product of the two directions. Zero means parallel lines or a
            // zero-length input, and then every output is false or NaN.
            float div = deltaA1 * deltaB0 - deltaA0 * deltaB1;

            if (div == 0)
            {
                lines = segments = false;
                closestA = closestB = new float2(float.NaN, float.NaN);
                return new float2(float.NaN, float.NaN);
            }
            lines = true;

            // uaT and ubT are the crossing's positions along A and B, 0 at the first point and 1
            // at the second. Example: A (0,0)-(2,2) and B (0,2)-(2,0) give div 8 and both
            // parameters 0.5, so the result is (1,1) and segments is true.
            float uaT = ((pA1.x - pB1.x) * deltaB1 + (pB1.y - pA1.y) * deltaB0) / div;
            float ubT = ((pB1.x - pA1.x) * deltaA1 + (pA1.y - pB1.y) * deltaA0) / -div;
            var result = new float2(pA1.x + deltaA0 * uaT, pA1.y + deltaA1 * uaT);

            // The comparisons are inclusive, so a crossing exactly at an endpoint counts as a
            // segment hit.
            segments = uaT >= 0 && uaT <= 1 && ubT >= 0 && ubT <= 1;

            // Clamping after the test moves each parameter to its segment's nearer end when the
            // crossing lies beyond it, which keeps closestA and closestB on their segments.
            uaT = clamp(uaT, 0, 1);
            ubT = clamp(ubT, 0, 1);
            closestA = new float2(pA1.x + deltaA0 * uaT, pA1.y + deltaA1 * uaT);
            closestB = new float2(pB1.x + deltaB0 * ubT, pB1.y + deltaB1 * ubT);

            return result;
        }

        /// <summary>
        /// For each from point, scans every to point and keeps the index with the smallest absolute
        /// mathx.signedDiamondAngle between their directions from center. Only results below the
        /// starting 5 replace the entry, and strict &lt; keeps the first index on ties. mapping
        /// needs at least from.Count slots, and an entry no candidate beats keeps its old value.
        /// </summary>
        static void radialMatch(float2 center, in List<float2> from, in List<float2> to, int[] mapping)
        {
            for (int i = 0; i < from.Count; ++i)
            {
                var pf = from[i];
                var distance = 5.0f;

                for (int j = 0; j < to.Count; ++j)
                {
                    var pt = to[j];
                    var distmp = abs(mathx.signedDiamondAngle(pf - center, pt - center));

                    if (distmp < distance)
                    {
                        distance = distmp;
                        mapping[i] = j;
                    }
                }
            }
        }

        /// <summary>
        /// Array form of the same search, with the same rules for unmatched entries and preset
        /// mapping values.
        /// </summary>
        static void radialMatch(float2 center, in float2[] from, in float2[] to, int[] mapping)
        {
            for (int i = 0; i < from.Length; ++i)
            {
                var pf = from[i];
                var distance = 5.0f;

                for (int j = 0; j < to.Length; ++j)
                {
                    var pt = to[j];
                    var distmp = abs(mathx.signedDiamondAngle(pf - center, pt - center));

                    if (distmp < distance)
                    {
                        distance = distmp;
                        mapping[i] = j;
                    }
                }
            }
        }

        static void radialMatch(float2 center, in List<float2> from, in List<float2> to, List<int> mapping)
        {
            // mapping is first resized to from.Count zeros, so an unmatched point, or an empty to
            // list, leaves index 0.
            mapping.Clear();
            for (int i = 0; i < from.Count; ++i)
            {
                mapping.Add(0);
            }

            for (int i = 0; i < from.Count; ++i)
            {
                var pf = from[i];
                var distance = 5.0f;

                for (int j = 0; j < to.Count; ++j)
                {
                    var pt = to[j];
                    var distmp = abs(mathx.signedDiamondAngle(pf - center, pt - center));

                    if (distmp < distance)
                    {
                        distance = distmp;
                        mapping[i] = j;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each inner point to the index of the outer point nearest to it by angle.
        /// </summary>
        public static void innerRadialMatch(float2 center, List<float2> inner, List<float2> outer, List<int> outerIdxMap)
            => radialMatch(center, inner, outer, outerIdxMap);

        public static void innerRadialMatch(float2 center, float2[] inner, float2[] outer, int[] outerIdxMap)
            => radialMatch(center, inner, outer, outerIdxMap);

        /// <summary>
        /// Swaps the two sets, so innerIdxMap is indexed by outer position and holds inner indices.
        /// </summary>
        public static void outerRadialMatch(float2 center, List<float2> inner, List<float2> outer, List<int> innerIdxMap)
           => radialMatch(center, outer, inner, innerIdxMap);

        public static void outerRadialMatch(float2 center, float2[] inner, float2[] outer, int[] innerIdxMap)
           => radialMatch(center, outer, inner, innerIdxMap);
    }
}
