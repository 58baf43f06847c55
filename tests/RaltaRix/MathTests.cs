/*
 * Checks MathfX, Vector2X and the vector extensions, mathx and geom on float2 data, and ColorX and
 * RectX, each with worked numbers. Float results go through Near, which accepts an error below
 * 1e-4. Vectors and rects are compared exactly with Assert.Equal.
 */
using RaltaRix;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

public class MathTests
{
    static void Near(float expected, float actual) => Assert.True(Mathf.Abs(expected - actual) < 1e-4f, $"{expected} != {actual}");

    [Fact]
    public void MathfXStepsRemapsAndAngles()
    {
        // This matches 3t² − 2t³ at t = 0.25: 0.1875 − 0.03125 = 0.15625.
        Near(0.15625f, MathfX.TrueSmoothStep(0, 1, 0.25f));
        Near(0f, MathfX.SharpStep(new Vector2(1, 1), 3));
        // 1.3 is 2.6 steps of 0.5, and the result lands on 3 steps, which is 1.5.
        Near(1.5f, MathfX.FixedStep(0.5f, 1.3f));
        // Three divisions over 0 to 10 give points at 0, 5 and 10, and 6 lands on 5. With zero
        // divisions, 12 gives the end value 10.
        Near(5f, MathfX.FractionalStep(0, 10, 3, 6));
        Near(10f, MathfX.FractionalStep(0, 10, 0, 12));
        Near(0.5f, MathfX.Remap01(15, 10, 20));
        // The false flag leaves the output unclamped. 2 is twice the source span, so the result is
        // 10 + 2 × 10 = 30.
        Near(30f, MathfX.Remap(2, new Vector2(0, 1), new Vector2(10, 20), false));
        // An empty source range, 7 to 7, yields the start of the target range.
        Near(3f, MathfX.Remap(7, 7, 7, 3, 9));
        // A reversed target range maps 0.75 to 1 − 0.75 = 0.25.
        Near(0.25f, MathfX.Remap(0.75f, 0, 1, 1, 0));
        Assert.Equal(MathfX.Directions.FORWARD, MathfX.DirQuadrant(new Vector2(0.1f, 1)));
        Assert.Equal(MathfX.Directions.LEFT, MathfX.DirQuadrant(new Vector2(-1, 0.2f)));
        // The extra arguments widen the back sector, and (0, -1) falls in BACKWARD.
        Assert.Equal(MathfX.Directions.BACKWARD, MathfX.DirQuadrant(new Vector2(0, -1), 0.01f, 90, 120));
        // A zero vector belongs to no direction.
        Assert.Equal(MathfX.Directions.NONE, MathfX.DirQuadrant(Vector2.zero));
        Near(-90f, MathfX.CenterAngle(270));
        Assert.Equal(new Vector3(350, 10, 0), MathfX.WrapEuler(new Vector3(-10, 370, 0)));
        // Angles are centred before clamping. 300 becomes -60 and clamps to -30, and 200 becomes
        // -160 and clamps to -20.
        Assert.Equal(new Vector3(-30, 0, -20), MathfX.ClampEuler(new Vector3(300, 0, 200), new Vector3(-30, -10, -20), new Vector3(30, 10, 20)));
        // C#'s % would give -1 here, but this result stays in [0, 3).
        Near(2f, MathfX.Modulo(-1f, 3f));
        Assert.Equal(2, MathfX.Repeat(-1, 3));
    }

    [Fact]
    public void FractionalStepWithOneDivisionGivesTheStart()
    {
        // With one division, every value maps to the start of the range.
        Assert.Equal(0f, MathfX.FractionalStep(0, 1, 1, 0.7f));
        Assert.Equal(2f, MathfX.FractionalStep(2, 4, 1, 3.9f));
    }

    [Fact]
    public void VectorHelpers()
    {
        // Rotate turns a positive angle clockwise, sending (1, 0) to (0, -1). PolarOffset measures
        // 90 degrees towards +y instead.
        Assert.True(new Vector2(0, -1) == new Vector2(1, 0).Rotate(90));
        Assert.True(new Vector2(0, 2) == Vector2X.PolarOffset(Vector2.zero, 2, 90));
        Assert.Equal(new Vector2(0.5f, 0.25f), Vector2X.ScaleInverse(new Vector2(2, 4)));
        // When |x| and |y| tie, the y axis wins and keeps the sign of y.
        Assert.Equal(new Vector2(0, -1), new Vector2(3, -3).ClosestAxis());
        // XNY puts x first, then zero, then y.
        Assert.Equal(new Vector3(1, 0, 2), new Vector2(1, 2).Swizzle(Swizzle3.XNY));
        Assert.Equal(new Vector2(1, 3), new Vector3(1, 2, 3).xz());
        Assert.Equal("(1.000, 2.500)", new Vector2(1, 2.5f).ToPreciseString());
        // The projection is clamped to the segment end, (2, 0, 0).
        Assert.Equal(new Vector3(2, 0, 0), new Vector3(5, 3, 0).ProjectPointOnSegment(Vector3.zero, new Vector3(2, 0, 0)));
        Assert.Equal(new Vector3(1, 0, 0), new Vector3(1, 5, 0).ProjectPointOnPlane(Vector3.zero, Vector3.up));
        Assert.Equal(new Vector3(1, 0, 1), new Vector3(1, 1, 1).ProjectDirectionOnPlane(new Plane(Vector3.up, 0)));
        // The distance is √3 ≈ 1.73, which is under 2.
        Assert.True(Vector3.zero.CloserThan(Vector3.one, 2));
        Assert.Equal(new Vector3Int(1, 9, 3), new Vector3Int(1, 2, 3).WithY(9));
        Assert.Equal(new Vector4(1, 2, 3, 1), new Vector3(1, 2, 3).xyz1());
    }

    [Fact]
    public void MathxAndGeometry()
    {
        Assert.Equal(2, mathx.mod(-1, 3));
        Assert.Equal(new int2(2, 0), mathx.mod(new int2(-1, 3), new int2(3, 3)));
        // A full turn spans 4 diamond units, so 0.5 − 3.5 = −3 wraps to 1.
        Near(1f, mathx.deltaDiamondAngle(3.5f, 0.5f));
        Near(1f, mathx.diamondAngle(new float2(0, 1)));
        Near(-1f, mathx.signedDiamondAngle(new float2(0, 1), new float2(1, 0)));
        // The zero vector has no direction and gives NaN.
        Assert.True(float.IsNaN(mathx.diamondAngle(new float2(0, 0))));

        var p = geom.segmentProjection(new float2(0, 0), new float2(2, 0), new float2(1, 5), out var t, out var d2);
        // t is the fraction along the segment and d2 is the squared distance, 5² = 25.
        Assert.Equal((new float2(1, 0), 0.5f, 25f), (p, t, d2));
        geom.segmentProjection(new float2(0, 0), new float2(2, 0), new float2(-1, 0), out t, out d2);
        // t stays unclamped at -0.5, but d2 = 1 is measured to the segment start, the nearest
        // point.
        Assert.Equal((-0.5f, 1f), (t, d2));

        var hit = geom.intersection(new float2(0, 0), new float2(2, 2), new float2(0, 2), new float2(2, 0), out var lines, out var segments, out var ca, out var cb);
        Assert.Equal((new float2(1, 1), true, true), (hit, lines, segments));
        geom.intersection(new float2(0, 0), new float2(1, 0), new float2(0, 1), new float2(1, 1), out lines, out segments, out ca, out _);
        Assert.False(lines);
        // Parallel lines report no crossing and leave NaN in the crossing coordinates.
        Assert.True(float.IsNaN(ca.x));

        var map = new System.Collections.Generic.List<int>();
        geom.innerRadialMatch(new float2(0, 0), new() { new float2(1, 0), new float2(0, 1) }, new() { new float2(0, 5), new float2(5, 0) }, map);
        // map[i] is the outer index that shares inner point i's direction; (1, 0) pairs with (5,
        // 0) at index 1.
        Assert.Equal(new[] { 1, 0 }, map);
    }

    [Fact]
    public void ColorsAndRects()
    {
        Assert.Equal("#FF0000FF", new Color(1, 0, 0).ToHtml());
        Assert.Equal(Color.white, ColorX.ToRGBA(ColorX.ToHex(Color.white)));
        // 0.7152 is green's weight in the ITU-R BT.709 luminance formula.
        Near(0.7152f, new Color(0, 1, 0).LuminanceITUR());
        Near(0.5f, ColorX.SetLuminance(new Color(1, 1, 1), 0.5f).r);
        Assert.Equal(4, ColorX.Spectrum(4).Length);
        Assert.Equal(new Color(1, 1, 1, 0.5f), Color.white.WithAlpha(0.5f));

        // The pixel rect is divided by the 128 × 128 size: 64/128 = 0.5 and 32/128 = 0.25.
        Assert.Equal(new Rect(0.5f, 0, 0.25f, 0.25f), new Rect(64, 0, 32, 32).AsUV(new Vector2(128, 128)));
        // xMin stays at 1, so the width becomes 10 − 1 = 9.
        Assert.Equal(new Rect(1, 2, 9, 4), new Rect(1, 2, 3, 4).WithXMax(10));
        Assert.Equal(new Rect(0, 0, 4, 5), RectX.FromTexture(new Texture2D(4, 5)));
        var icon = new Rect(0, 0, 10, 10);
        var frame = new Rect(0, 0, 100, 100);
        // Centring gives (100 − 10) / 2 = 45 on each axis.
        Assert.Equal(new Rect(45, 45, 10, 10), icon.AnchoredTo(frame, SpriteAlignment.Center));
        // Top lies at low y, and the margin of 5 moves the rect inward.
        Assert.Equal(new Rect(5, 5, 10, 10), icon.AnchoredTo(frame, SpriteAlignment.TopLeft, 5));
        Assert.Equal(new Rect(46, 45, 10, 10), icon.AnchoredTo(frame, SpriteAlignment.Center, 0, new Vector2(1, 0)));
    }

    [Fact]
    public void AnchoredToBottomAndRightMovesTheRectWithoutResizingIt()
    {
        var icon = new Rect(0, 0, 10, 10);
        var frame = new Rect(0, 0, 100, 100);

        // Bottom and right put the far edge on the frame edge, at 100 − 10 = 90. With margin 2 it
        // is 88.
        Assert.Equal(new Rect(45, 90, 10, 10), icon.AnchoredTo(frame, SpriteAlignment.BottomCenter));
        Assert.Equal(new Rect(90, 45, 10, 10), icon.AnchoredTo(frame, SpriteAlignment.RightCenter));
        Assert.Equal(new Rect(88, 88, 10, 10), icon.AnchoredTo(frame, SpriteAlignment.BottomRight, 2));
    }
}
