/*
 * Exercises the Bitmask, EnumX and collection extension helpers against literal expected values.
 * Enum masks are changed in place through the local variable, so the assertions after Toggle see
 * the updated value. The three nested enums supply a flag case, a byte-backed case and a
 * long-backed case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaltaRix;
using Xunit;

public class FlagsAndCollectionsTests
{
    [Flags] enum Access { None = 0, Read = 1, Write = 2, Run = 4 }
    enum Small : byte { A = 1, B = 200 }
    /// <summary>
    /// B sits on bit 40, beyond 32 bits, so it exercises a wide underlying type.
    /// </summary>
    enum Wide : long { A = 1, B = 1L << 40 }

    [Fact]
    public void BitmaskSetsTestsAndBuildsFlags()
    {
        var mask = Bitmask.Build(Access.Read, Access.Run);
        Assert.Equal(Access.Read | Access.Run, mask);
        Assert.True(mask.IsSet(Access.Run));
        Assert.False(mask.IsSet(Access.Write));
        // A zero flag adds no bits, so it counts as set in any mask.
        Assert.True(mask.IsSet(Access.None));
        mask.Toggle(Access.Write, true);
        mask.Toggle(Access.Read, false);
        Assert.Equal(Access.Write | Access.Run, mask);
        // With every bit set, the mask reads as -1 through a signed int cast.
        Assert.Equal(-1, (int)Bitmask.AllFlags<Access>());
        Assert.Equal(6, Bitmask.Build(2, 4));
        Assert.True(Bitmask.IsSet(0, Bitmask.NONE));
        // 6 is 0b110, and clearing 4 (0b100) leaves 0b010, which is 2.
        Assert.Equal(2, Bitmask.Unset(6, 4));
        Assert.Equal(2, Bitmask.IndexOf(Access.Write));
        // A value with no declared member, such as 64, gives -1.
        Assert.Equal(-1, Bitmask.IndexOf((Access)64));
        Assert.Equal(200L, Small.B.AsLong());
        Assert.Equal(1L << 40, Wide.B.AsLong());
        // Testing a flag above bit 31 raises an exception instead of returning a result.
        Assert.Throws<Exception>(() => Wide.A.IsSet(Wide.B));
    }

    [Fact]
    public void EnumXListsParsesAndCaches()
    {
        Assert.Equal(new[] { Access.Read, Access.Write, Access.Run }, EnumX.EnumValues<Access>(true));
        Assert.Equal(new[] { "None", "Read", "Write", "Run" }, EnumX.EnumNames<Access>());
        List<Access> cache = null;
        Assert.Same(EnumX.EnumValues(ref cache, true), EnumX.EnumValues(ref cache));
        // With the true flag the cache holds three values and leaves None out, so the count plus
        // one matches the four declared names.
        Assert.Equal(4, cache.Count + 1);
        Assert.Equal(Access.Write, "Write".AsEnum<Access>());
        // An unparsable name returns the supplied fallback, while the overload without a fallback
        // throws.
        Assert.Equal(Access.Run, EnumX.Parse("nope", Access.Run));
        Assert.Throws<ArgumentException>(() => EnumX.Parse<Access>("nope"));
        Assert.Equal("write", Access.Write.ToLower());
        Assert.Equal("Run", Access.Run.ToCachedString());
        Assert.Contains(EnumX.Random<Access>(), EnumX.EnumValues<Access>());
    }

    [Fact]
    public void ListsDictionariesArraysAndSequences()
    {
        var list = new List<int> { 1, 2, 3, 4, 2 };
        Assert.True(list.Purge(v => v == 2));
        Assert.Equal(new[] { 1, 3, 4 }, list);
        Assert.False(list.AddUnique(3));
        // Duplicates inside the added range are skipped too: 5 arrives twice and is added once.
        list.AddRangeUnique(new[] { 5, 5, 6 });
        Assert.Equal(new[] { 1, 3, 4, 5, 6 }, list);
        // Set(1, false) removes 1 and reports a change. Set(3, true) adds nothing because 3 is
        // already present, so it returns false.
        Assert.True(list.Set(1, false));
        Assert.False(list.Set(3, true));
        // Only the first match, 4, is removed; 5 and 6 stay.
        Assert.True(list.RemoveFirst(v => v > 3));
        // Pads with zeros until the list holds five items.
        list.Extend(5, 0);
        Assert.Equal(new[] { 3, 5, 6, 0, 0 }, list);
        Assert.Equal(1, ((IReadOnlyList<int>)list).IndexOf(5));
        list.ForceFill(new[] { 9 });
        Assert.Equal(new[] { 9 }, list);
        var seen = new List<string>();
        ((IReadOnlyList<int>)new List<int> { 4, 5 }).ForEach((v, i) => seen.Add($"{i}:{v}"));
        new[] { "a" }.AsEnumerable().ForEach(seen.Add);
        Assert.Equal(new[] { "0:4", "1:5", "a" }, seen);

        var dict = new Dictionary<string, int>();
        dict.InitKey("a", () => 1);
        // The key already exists, so the throwing factory is never called.
        dict.InitKey("a", () => throw new Exception("not called"));
        // Missing keys are inserted with the default or the given value and stay in the
        // dictionary, as the final comparison shows.
        Assert.Equal(0, dict.ForceGet("b"));
        Assert.Equal(7, dict.ForceGet("c", 7));
        // The existing value 1 wins over the factory result.
        Assert.Equal(1, dict.ForceGet("a", () => 9));
        Assert.Equal(5, dict.ForceSet("a", 5));
        Assert.Equal(new Dictionary<string, int> { ["a"] = 5, ["b"] = 0, ["c"] = 7 }, dict);

        var array = new[] { "a", null, "b", null, "c" };
        array.Pack();
        // Non-null items keep their order and the nulls collect at the end.
        Assert.Equal(new[] { "a", "b", "c", null, null }, array);
        var numbers = new[] { 1, -1, 2 };
        numbers.Pack(v => v < 0, () => 99);
        // Items that match the predicate are removed, and the freed tail is filled from the
        // factory.
        Assert.Equal(new[] { 1, 2, 99 }, numbers);
    }
}
