/*
 * Exercises WidgetSet and ToggleSet through IWidgetSet: a pooled set builds a bound widget from
 * its rows when one is requested, deactivates it on Release and hands the same instance to the
 * next index requested. A static set binds views listed in its serialized "_toggles" field, in
 * list order, once its GameObject is activated. Each set is configured while its GameObject is
 * inactive and only then activated, so its enable-time setup sees the finished configuration. Row
 * data comes from BindingTest's hero, whose items read sword, shield, bow, axe as indices 0 to 3.
 */
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class WidgetSetTests : BindingTest
{
    /// <summary>
    /// Keeps every row except "axe" and orders the rest by ordinal string comparison, so the four
    /// items reduce to bow, shield, sword.
    /// </summary>
    class AlphabeticalWithoutAxes : IDataFilter
    {
        public bool isSorted => true;
        public bool isFiltered => true;
        /// <summary>
        /// Ordinal comparison puts "shield" before "sword" because 'h' sorts below 'w'.
        /// </summary>
        public int Compare(DataPoint a, DataPoint b) => string.CompareOrdinal(a.Get<string>(), b.Get<string>());
        public bool Filter(DataPoint x) => x.Get<string>() != "axe";
    }

    [Fact]
    public void APooledSetBuildsBoundWidgetsOnRequest()
    {
        var set = PooledItems();
        IWidgetSet widgets = set;
        var requested = new List<int>();
        widgets.onRequest += (i, w) => requested.Add(i);
        Assert.Equal(4, widgets.count);
        Assert.Equal(new Vector2(200, 100), widgets.Size(0));

        // The first request builds the widget under the given parent, and a second request for
        // index 1 must return that same instance.
        var widget = widgets.Request(1, set.transform);
        Assert.Equal("shield", TextOf(widget));
        Assert.Same(widget, widgets.Request(1));
        Assert.Equal(set.transform, widget.parent);
        Assert.True(widget.gameObject.activeSelf);
        // Editing the list alone is not enough, and the signal on the items[1] node is what pushes
        // "spear" into the widget that is already live.
        hero.items[1] = "spear";
        DataBinder.I.Signal(ReflectionExplorer.Build(hero)["items"][1]);
        Assert.Equal("spear", TextOf(widget));

        // A released widget is deactivated and then reused for index 3, where it is rebound to
        // "axe".
        widgets.Release(1);
        Assert.False(widget.gameObject.activeSelf);
        Assert.Same(widget, widgets.Request(3));
        Assert.Equal("axe", TextOf(widget));
        // onRequest fired for the requests at 28 and 39 but not for the repeat request at 30,
        // which returned a widget that was already out.
        Assert.Equal(new[] { 1, 3 }, requested);
        // The indexer reads row data without any widget being requested.
        Assert.Equal("bow", set[2].Get<string>());
    }

    [Fact]
    public void ASetSortsAndFiltersItsRows()
    {
        var set = PooledItems();
        // The filter goes into the private "_dataFilter" field, so it takes effect only when the
        // set is refreshed.
        EngineHost.Set(set, "_dataFilter", new IDataFilterProxy { value = new AlphabeticalWithoutAxes() });
        // The widget is taken while row 0 is still "sword", and after Refresh it must show the new
        // row 0, "bow".
        var widget = ((IWidgetSet)set).Request(0);
        set.Refresh(false);

        Assert.Equal(3, ((IWidgetSet)set).count);
        Assert.Equal(new[] { "bow", "shield", "sword" }, Enumerable.Range(0, 3).Select(i => set[i].Get<string>()));
        Assert.Equal("bow", TextOf(widget));
    }

    [Fact]
    public void AStaticSetBindsItsViewsAndRebindsOneRequestedAfterRelease()
    {
        var go = new GameObject("Set", typeof(RectTransform));
        // The set stays inactive until its views and binding are in place.
        go.SetActive(false);
        var set = go.AddComponent<WidgetSet>();
        var views = Serialized<List<RectTransform>>(set, "_toggles");
        for (var i = 0; i < 3; i++)
        {
            var view = Object.Instantiate(ItemPrefab());
            view.gameObject.SetActive(true);
            views.Add(view);
        }
        set.itemBinding = Binding("items");
        go.SetActive(true);
        Assert.Equal(new[] { "sword", "shield", "bow" }, views.Select(TextOf));
        Assert.Equal(3, ((IWidgetSet)set).count);

        ((IWidgetSet)set).Release(1);
        Assert.False(views[1].gameObject.activeSelf);
        hero.items[1] = "spear";
        // Requesting the index again reactivates the view and rebinds it, so it picks up "spear"
        // even though nothing was signalled.
        var again = ((IWidgetSet)set).Request(1);
        Assert.True(again.gameObject.activeSelf);
        Assert.Equal("spear", TextOf(again));
    }

    [Fact]
    public void AStaticSetFillsFieldMapViewsPastAnUnassignedMapping()
    {
        // The two added party members give the two cards their names, and each card's FieldMap
        // also gets an unassigned "maxHp" mapping ahead of binding.
        hero.party.Add(new Hero { name = "Bram" });
        hero.party.Add(new Hero { name = "Cai" });
        var go = new GameObject("Set", typeof(RectTransform));
        go.SetActive(false);
        var set = go.AddComponent<WidgetSet>();
        var names = new List<TMPro.TMP_Text>();
        for (var i = 0; i < 2; i++)
        {
            var card = Card(out var name, out _);
            AddUnassignedMapping(card.GetComponent<FieldMap>(), "maxHp");
            card.SetActive(true);
            Serialized<List<RectTransform>>(set, "_toggles").Add((RectTransform)card.transform);
            names.Add(name);
        }
        set.itemBinding = Binding("party");
        go.SetActive(true);
        // Both names must still be filled despite the unassigned mapping on each card.
        Assert.Equal(new[] { "Bram", "Cai" }, names.Select(n => n.text));
    }

    /// A selection kept in a list of bools, set up on each widget the set requests.
    class Checks : ISetBinding<bool>
    {
        /// <summary>
        /// Four entries, with only index 1 on, set the pooled set's count to 4 and the starting
        /// state of widget 1.
        /// </summary>
        public readonly List<bool> values = new() { false, true, false, false };
        public int count => values.Count;
        public bool Get(int index) => values[index];
        public void Set(int index, bool value) => values[index] = value;
        /// <summary>
        /// Pushes the stored value into the widget's toggle each time the set sets up a widget.
        /// </summary>
        public void Setup(int index, GameObject widget) => widget.GetComponent<LughToggle>().Set(values[index]);
    }

    [Fact]
    public void AToggleSetKeepsItsSelectionStatic()
    {
        var go = new GameObject("Toggles");
        go.SetActive(false);
        var set = go.AddComponent<ToggleSet>();
        var toggles = Enumerable.Range(0, 3).Select(i => new GameObject($"T{i}", typeof(RectTransform)).AddComponent<LughToggle>()).ToList();
        foreach (var t in toggles) Serialized<IBoolControlProxy.IList>(set, "_toggles").Add(t);
        var changes = new List<string>();
        set.onChange.AddListener((i, v) => changes.Add($"{i}:{v}"));
        set.onSelection.AddListener(i => changes.Add($"selected {i}"));
        go.SetActive(true);

        // onChange is recorded as "index:value". Select and Apply fire both onChange and
        // onSelection, while Deselect fires only onChange, as the expected list shows.
        set.Select(2);
        set.Apply(0, true);
        set.Deselect(2);
        Assert.Equal(new[] { true, false, false }, toggles.Select(t => t.value));
        // With no group attached, Selection() gives the single selected index, here 0.
        Assert.Equal(0, set.Selection());
        ((IWidgetSet)set).Request(1);
        // A change made on the toggle itself goes through the set, adding "1:True" and "selected
        // 1", so the set now holds two selected indices, 0 and 1.
        toggles[1].Try(true);
        var selection = new List<int>();
        set.Selection(selection);
        Assert.Equal(new[] { 0, 1 }, selection);
        Assert.Equal(new[] { "2:True", "selected 2", "0:True", "selected 0", "2:False", "1:True", "selected 1" }, changes);
        ((RectTransform)toggles[1].transform).sizeDelta = new Vector2(50, 20);
        Assert.Equal(new Vector2(50, 20), set.Size(1));
    }

    [Fact]
    public void APooledToggleSetWritesItsBinding()
    {
        var go = new GameObject("Toggles");
        go.SetActive(false);
        var set = go.AddComponent<ToggleSet>();
        set.source = ToggleSet.Source.POOLED;
        var prefab = new GameObject("Prefab", typeof(RectTransform)).AddComponent<LughToggle>();
        // The prefab stays inactive, and the widgets the set builds from it are activated when
        // requested.
        prefab.gameObject.SetActive(false);
        EngineHost.Set(set, "_prefab", new IBoolControlProxy { value = prefab });
        var checks = new Checks();
        EngineHost.Set(set, "_binding", new IBoolSetBindingProxy { value = checks });
        go.SetActive(true);
        // The count comes from the binding's four values, not from any toggles.
        Assert.Equal(4, set.count);

        var widget = ((IWidgetSet)set).Request(1).GetComponent<LughToggle>();
        Assert.True(widget.value);
        // Flipping the widget writes through to the binding. After that, Select(3) leaves index 3
        // as the only true value, so Selection() returns 3.
        widget.Try(false);
        Assert.False(checks.values[1]);
        set.Select(3);
        Assert.True(checks.values[3]);
        Assert.Equal(3, set.Selection());
        ((IWidgetSet)set).Release(1);
        Assert.False(widget.gameObject.activeSelf);
    }
}
