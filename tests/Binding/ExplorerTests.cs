/*
 * Checks that reflection-built data points read and write an object's members, list entries and
 * dictionary entries, and report container keys, counts and indices. It also checks that a widget
 * with no field map binds through its own text field until freed, and that a flat source serves
 * both read-only values and writable members. Each test starts from the inherited `hero` fixture.
 * `Change` pushes new values to bound widgets, so text only updates while a binding exists.
 */
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class ExplorerTests : BindingTest
{
    [Fact]
    public void DataPointsReadAndWriteObjectsListsAndDictionaries()
    {
        // Building with only the object gives a dictionary-like root keyed by member name. Unknown
        // keys and out-of-range list indices yield a point whose isValid is false instead of
        // throwing.
        var root = ReflectionExplorer.Build(hero);
        Assert.True(root.isDictionary);
        Assert.Equal(30, root["hp"].Get<int>());
        Assert.Equal("Sir Ayla", root["Title"].Get<string>());
        Assert.False(root["missing"].isValid);
        Assert.True(root["items"].isArray);
        Assert.Equal("shield", root["items"][1].Get<string>());
        Assert.False(root["items"][9].isValid);
        Assert.Equal(7, root["stats"]["dex"].Get<int>());

        // Set reports whether the stored value changed: writing 31 over 30 returns true, and
        // writing 31 again returns false.
        Assert.True(root["hp"].Set(31));
        Assert.False(root["hp"].Set(31));
        Assert.Equal(31, hero.hp);
        // List and dictionary entries write straight through to the backing collections on the
        // hero.
        Assert.True(root["items"][1].Set("axe"));
        Assert.True(root["stats"]["dex"].Set(8));
        Assert.Equal(("axe", 8), (hero.items[1], hero.stats["dex"]));
        // A whole list cannot be assigned a scalar, and "Title" rejects a write; each failure
        // surfaces as a distinct exception type.
        Assert.Throws<System.InvalidOperationException>(() => root["items"].Set(1));
        Assert.Throws<System.ArgumentException>(() => root["Title"].Set("x"));
        // A point built with a path compares equal to the same member reached by indexing the
        // root.
        Assert.Equal(root["hp"], ReflectionExplorer.Build(hero, "hp"));
        // The object-typed Equals is exercised directly, so a valid point must not compare equal
        // to the INVALID end point.
        Assert.False(((EndPoint)root["hp"]).Equals((object)EndPoint.INVALID));
        Assert.False(ReflectionExplorer.Build(hero, "missing").isValid);
    }

    [Fact]
    public void ContainersListTheirOwnKeysCountsAndIndices()
    {
        var root = ReflectionExplorer.Build(hero);

        // Dictionary key order is not fixed, so keys are sorted before comparing.
        Assert.Equal(new[] { "dex", "str" }, root["stats"].Keys().OrderBy(k => k));
        Assert.Equal(2, root["stats"].Count());
        Assert.Contains("hp", root.Keys());
        Assert.Equal(root.Keys().Count(), root.Count());
        // A four-item list reports indices 0 to 3, while a dictionary reports no indices at all.
        Assert.Equal(new[] { 0, 1, 2, 3 }, root["items"].Indices());
        Assert.Empty(root["stats"].Indices());
    }

    [Fact]
    public void WidgetsWithoutAFieldMapBindThroughTheirOwnField()
    {
        // The widget's point is a container with no keys, and indexing it with null gives a
        // literal for the widget's own value.
        var text = Text("Name", out var go);
        var display = go.AddComponent<StringDisplay>();
        display.text = text;
        go.SetActive(true);
        var widget = (RectTransform)go.transform;
        var point = DataPoint.Build(widget);
        Assert.True(point.isContainer);
        Assert.Empty(point.Keys());
        Assert.True(point[null].isLiteral);
        // A child widget added afterwards is not reachable by name, so the point exposes only the
        // widget itself.
        Text("Child", out var child).transform.SetParent(go.transform);
        child.AddComponent<StringDisplay>();
        Assert.False(point["Child"].isValid);

        // Binding copies "Ayla" into the text at once; after Free, the later change to "Gil" no
        // longer reaches it.
        DataBinder.I.Bind(widget, ReflectionExplorer.Build(hero, "name"));
        Assert.Equal("Ayla", text.text);
        Change("name", "Fen");
        Assert.Equal("Fen", text.text);
        DataBinder.I.Free(widget);
        Change("name", "Gil");
        Assert.Equal("Fen", text.text);
    }

    /// <summary>
    /// The flat source maps each key by hand: "party" is served read-only as the item list, "hp" as
    /// the hero plus a member name to write. Any other key gets null or a null pair.
    /// </summary>
    class Flat : FlatDataSourceBase
    {
        public Hero hero;
        protected override IEnumerable<string> Keys() => new[] { "party", "hp" };
        protected override object GetRO(string key) => key == "party" ? hero.items : null;
        protected override (object, string) GetRW(string key) => key == "hp" ? (hero, "hp") : (null, null);
    }

    [Fact]
    public void AFlatSourceServesReadOnlyValuesAndWritableMembers()
    {
        var flat = ScriptableObject.CreateInstance<Flat>();
        flat.hero = hero;

        // Keys come back in the order Keys() yields them, and a key outside that list ("gold") is
        // invalid.
        Assert.Equal(new[] { "party", "hp" }, flat.root.Keys());
        Assert.Equal(4, flat.root["party"].Count());
        Assert.True(flat.root["hp"].Set(12));
        Assert.Equal(12, hero.hp);
        Assert.False(flat.root["gold"].isValid);
    }
}
