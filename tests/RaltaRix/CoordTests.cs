/*
 * Checks the integer coordinate structs Coord2 and Coord3: arithmetic, ordering, parsing,
 * rotation, inclusive ranges and conversions to and from Unity and Unity.Mathematics types.
 */
using System;
using System.Linq;
using RaltaRix;
using UnityEngine;
using Xunit;

public class CoordTests
{
    [Fact]
    public void Coord2ArithmeticOrderingParsingAndRotation()
    {
        var a = new Coord2(3, -4);
        Assert.Equal(new Coord2(4, -3), a + Coord2.one);
        Assert.Equal(new Coord2(2, -5), a - Coord2.one);
        Assert.Equal(new Coord2(6, -8), a * 2f);
        // Division is integer division: 7 / 2 = 3 and 5 / 2 = 2.
        Assert.Equal(new Coord2(3, 2), new Coord2(7, 5) / new Coord2(2, 2));
        // Ordering compares x first, so (0, 5) comes before (1, 0).
        Assert.True(new Coord2(0, 5) < new Coord2(1, 0));
        Assert.True(new Coord2(1, 1) <= new Coord2(1, 1));
        Assert.Equal(a, new Coord2(a.ToString()));
        // A 90-degree turn takes right (1, 0) to (0, −1). Around the pivot (1, 0), the point (1,
        // 1) has offset (0, 1), which turns to (1, 0), giving (2, 0).
        Assert.Equal(new Coord2(0, -1), Coord2.right.RotateEuler(90));
        Assert.Equal(new Coord2(2, 0), new Coord2(1, 1).RotateEuler(90, new Coord2(1, 0)));
        // Range is inclusive and steps y fastest within each x, and reversed bounds yield nothing.
        Assert.Equal(new[] { new Coord2(0, 0), new Coord2(0, 1), new Coord2(1, 0), new Coord2(1, 1) }, Coord2.Range(Coord2.zero, Coord2.one));
        Assert.Empty(Coord2.Range(Coord2.one, Coord2.zero));
        Assert.Equal(new Coord2(3, 9), a.WithY(9).WithX(3));
        Assert.Equal(5f, Coord2.Distance(Coord2.zero, new Coord2(3, 4)));
        Assert.Equal((new Coord2(-1, 2), new Coord2(3, 5)), (Coord2.Min(new(-1, 5), new(3, 2)), Coord2.Max(new(-1, 5), new(3, 2))));
        Assert.True(a.InwardOf(new Coord2(4, -9)));
        Assert.False(a.Equals(null));
    }

    [Fact]
    public void Coord2RejectsStringsThatAreNotTwoIntegers()
    {
        // A string without parentheses is rejected with ArgumentException, and three numbers are
        // rejected with FormatException.
        Assert.Throws<ArgumentException>(() => new Coord2("3,4"));
        Assert.Throws<FormatException>(() => new Coord2("(1,2,3)"));
    }

    [Fact]
    public void ConversionsKeepNegativeValues()
    {
        Coord2 fromInt = new Vector2Int(-3, 4);
        Assert.Equal(new Coord2(-3, 4), fromInt);
        // 0.2 rounds to 0 and −1.6 to −2, while 2.5 becomes 3 where banker's rounding would give
        // 2.
        Assert.Equal(new Coord2(-1, 0), (Coord2)new Vector2(-1f, 0.2f));
        Assert.Equal(new Coord2(-2, 3), (Coord2)new Vector2(-1.6f, 2.5f));
        Assert.Equal(new Coord2(-6, 2), new Coord2(-3, 1) * 2f);
        Assert.Equal(new Coord3(-2, -1, 0), (Coord3)new Vector3(-2f, -1f, 0f));
        Assert.Equal(-3, MathfX.LinearRoundToInt(-3f));
    }

    [Fact]
    public void Coord3ConversionsProjectionsAndRanges()
    {
        var c = new Coord3(1, 2, 3);
        // Converting Coord3 to Coord2 keeps x and z, and the reverse puts 0 in y.
        Assert.Equal(new Coord2(1, 3), (Coord2)c);
        Assert.Equal(new Coord3(1, 0, 3), (Coord3)new Coord2(1, 3));
        Assert.Equal(c, new Coord3("(1,2,3)"));
        Assert.Equal(new Vector3Int(1, 2, 3), (Vector3Int)c);
        Assert.Equal(c, (Coord3)new Unity.Mathematics.int3(1, 2, 3));
        Assert.Equal(new Coord2(2, 3), c.yz());
        // The 2×2×2 inclusive range holds 8 points.
        Assert.Equal(8, Coord3.Range(Coord3.zero, Coord3.one).Count());
        Assert.True(new Coord3(0, 9, 9) < new Coord3(1, 0, 0));
        Assert.Equal(new Coord3(2, 4, 6), c * new Coord3(2, 2, 2));
    }
}
