/*
 * Exercises data hooks over a plain save object exposed by a flat source. The source resolves keys
 * to the whole object, to a field, or to an alias. The tests cover type detection, indexing into
 * lists and dictionaries, conversions when one hook is set from another, and the errors for
 * incompatible or illegal operations. Further tests drive an injector that adds a per-item
 * "selected" flag, a lookup that follows a selection index or key, and a hook that mirrors a
 * control's highlight into bound data.
 */
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using RaltaRix.Lugh.Binding;
using UnityEngine;
using Xunit;

public class HookApiTests : BindingTest
{
    /// <summary>
    /// Defaults the tests rely on: saveIdx 2, volume 0.5, two maps, a score "a" of 1, a null title
    /// and a note "a" whose value is null.
    /// </summary>
    public class Save { public int saveIdx = 2; public float volume = 0.5f; public List<string> maps = new() { "north", "south" }; public Dictionary<string, int> scores = new() { ["a"] = 1 }; public string title; public Dictionary<string, string> notes = new() { ["a"] = null }; }

    /// A flat source over one object: its own name is the object, any member name is a key, "music" the volume.
    public class SaveSource : FlatDataSource
    {
        public Save save = new();
        /// <summary>
        /// A pair with a null member name stands for the whole object, and a (null, null) pair
        /// means no such key. GetField(string) matches only public fields, so any other name is
        /// unknown.
        /// </summary>
        protected override (object accessor, string memberName) GetAccessor(string key)
            => key == name ? (save, null) : key == "music" ? (save, "volume") : typeof(Save).GetField(key) != null ? (save, key) : (null, null);
    }

    [Fact]
    public void DataTestReadsAndWritesThroughItsSources()
    {
        var source = ScriptableObject.CreateInstance<SaveSource>();
        source.name = "Save";
        var go = new GameObject("DataTest");
        var test = go.AddComponent<DataTest>();
        // Both source slots point at the same asset, so anything written through one is read back
        // through the other.
        test._source01.value = source;
        test._source02.value = source;

        Assert.True(EngineHost.ContextMenu(go, "TEST"));

        // The context-menu action must log these three entries and leave saveIdx at 5.
        Assert.Equal(new[] { "System.Collections.Generic.List`1[System.String]", "2", "5" }, log);
        Assert.Equal(5, source.save.saveIdx);
    }

    [Fact]
    public void HooksResolveTypesKeysAndConversions()
    {
        var source = ScriptableObject.CreateInstance<SaveSource>();
        source.name = "Save";
        var root = source.root;

        Assert.Equal(RaltaRix.Lugh.Binding.DataType.DICT, root.type);
        Assert.Equal(RaltaRix.Lugh.Binding.DataType.LIST, root["maps"].type);
        Assert.Equal("south", root["maps"][1].Get<string>());
        // Out-of-range indices, unknown keys and any index into INVALID all return the same shared
        // INVALID instance, so chained lookups never throw.
        Assert.Same(DataHook.INVALID, root["maps"][5]);
        Assert.Same(DataHook.INVALID, root["nothing"]);
        Assert.Same(DataHook.INVALID, root["nothing"]["deeper"]);
        // "title" holds null, so indexing into it also gives INVALID.
        Assert.Same(DataHook.INVALID, root["title"]["Length"]);
        // A dictionary entry whose value is null can still be written.
        root["notes"]["a"].Set("North");
        Assert.Equal("North", source.save.notes["a"]);
        Assert.Equal(2, root["maps"].Count());
        Assert.Equal(new[] { "a" }, root["scores"].Keys());
        Assert.Equal(1, root["scores"]["a"].Get<int>());
        root["scores"]["a"].Set(3);
        Assert.Equal(3, source.save.scores["a"]);

        Assert.Equal(0.5f, root["music"].Get<float>());
        root["music"].Set(0.25f);
        Assert.Equal(0.25f, source.save.volume);
        // Setting one hook from another converts the value: int 2 becomes 2f.
        root["volume"].Set(root["saveIdx"]);
        Assert.Equal(2f, source.save.volume);
        source.save.volume = 2.7f;
        // Float 2.7 becomes int 2, which is truncation rather than rounding to 3.
        root["saveIdx"].Set(root["volume"]);
        Assert.Equal(2, source.save.saveIdx);
        // A list cannot be converted to an int, so this throws instead of writing.
        Assert.Throws<IncompatibleDataHookException>(() => root["saveIdx"].Set(root["maps"]));
        // Asking the root for its keys is expected to be an illegal operation, even though the
        // root reports DICT.
        Assert.Throws<IllegalDataHookOperationException>(() => root.Keys());
    }

    [Fact]
    public void AnInjectorAddsASelectedFlagToEachItem()
    {
        var go = new GameObject("Injector");
        // The object stays inactive while the bindings are assigned, so the injector sees both
        // when it is enabled.
        go.SetActive(false);
        var injector = go.AddComponent<SelectionInjector>();
        injector.items = Binding("items");
        injector.selection = Binding("selected");
        go.SetActive(true);
        var flags = new List<bool>();
        var display = new GameObject("Flag").AddComponent<BoolVirtualDisplay>();
        display.onChange.AddListener(flags.Add);

        // hero.selected starts at 1, so only item 1 carries a true flag across the four items.
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(i => injector.root[i]["selected"].Get<bool>()));
        Assert.Equal(4, injector.root.Count());
        Assert.Equal("bow", injector.root[2].Get<string>());
        DataBinder.I.Bind(injector.root[0]["selected"], FieldMapExplorer.Build(display));
        // Setting item 0's flag writes its index into hero.selected, and the bound display
        // receives true.
        injector.root[0]["selected"].Set(true);
        Assert.Equal(0, hero.selected);
        Assert.True(flags[^1]);
        Change("selected", 3);
        Assert.False(flags[^1]);
        // Item 3 is already selected after the change to 3, so setting its flag true again reports
        // no change.
        Assert.False(injector.root[3]["selected"].Set(true));

        // With a dictionary as items and a list as selection, an item's flag means its key is in
        // the list. Example: with items ["dex"], "dex" reads true, and setting "str" true appends
        // "str" to the list.
        hero.items = new List<string> { "dex" };
        injector.items = Binding("stats");
        injector.selection = Binding("items");
        Assert.True(injector.root["dex"]["selected"].Get<bool>());
        Assert.True(injector.root["str"]["selected"].Set(true));
        Assert.Equal(new[] { "dex", "str" }, hero.items);
    }

    [Fact]
    public void ALookupServesTheSelectedItem()
    {
        var lookup = new GameObject("Lookup").AddComponent<SelectionLookup>();
        lookup.items = Binding("items");
        lookup.selection = Binding("selected");
        // The lookup serves items[selected], i.e. items[1] = "shield", and becomes invalid once
        // the index is -1.
        Assert.Equal("shield", lookup.root.Get<string>());
        hero.selected = -1;
        Assert.False(lookup.root.isValid);

        var keyed = new Hero { name = "dex" };
        var keyedSource = new GameObject("Keyed").AddComponent<HeroSource>();
        keyedSource.data = keyed;
        lookup.items = Binding("stats");
        // The selection now comes from another source's "name" field ("dex"), which keys into the
        // stats dictionary and yields 7. EngineHost.Set assigns the binding's private
        // "_dataSource" field.
        lookup.selection = new DataBinding { path = "name" };
        EngineHost.Set(lookup.selection, "_dataSource", new RaltaRix.Lugh.IDataSourceProxy { value = keyedSource });
        Assert.Equal(7, lookup.root.Get<int>());
    }

    [Fact]
    public void AHighlightHookSignalsItsControlsHighlight()
    {
        var button = new GameObject("Button").AddComponent<LughButton>();
        var hookObject = new GameObject("Hook");
        hookObject.SetActive(false);
        var hook = hookObject.AddComponent<HighlightHook>();
        hook.control = button;
        hookObject.SetActive(true);
        DataBinder.I.Bind(FieldMapExplorer.Build(hook), ReflectionExplorer.Build(hero, "sound"));

        // A highlight-off event arrives before hero.sound is set, then highlight on sets the
        // hook's value to true. The final highlight-off writes false back into hero.sound through
        // the binding.
        LughEventDispatcher.LineDispatch(button.gameObject, new LughHighlightEvent { state = false });
        hero.sound = true;
        LughEventDispatcher.LineDispatch(button.gameObject, new LughHighlightEvent { state = true });
        Assert.True(hook.value);
        LughEventDispatcher.LineDispatch(button.gameObject, new LughHighlightEvent { state = false });
        Assert.False(hero.sound);
    }
}
