// 003: the game's side of data binding. A game supplies its data: here a plain object, reached through a data
// source component that the UI's bindings name, as the inspector would assign it. The UI shows a panel of the
// hero's data, a level rollover and a sound toggle that write back to it, a scrolling list of its items, two
// pages that swap, and DataTest over the game's save.
using System;
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenlevik.Ui;

/// The game's data.
public class GameState
{
    public string name = "Ayla";
    public int hp = 30;
    public float speed = 1.5f;
    public int level = 3;
    public bool sound = true;
    public List<string> items = Enumerable.Range(1, 10).Select(i => $"item{i}").ToList();
}

/// The game's data source: the state seen through reflection.
public class GameData : MonoBehaviour, IDataSource
{
    public GameState state = new();
    public DataPoint root => ReflectionExplorer.Build(state);
}

/// The game's save, which DataTest reads and writes.
public class GameSave
{
    public List<string> maps = new() { "north", "south" };
    public int saveIdx = 2;
}

/// The game's flat data source over its save: its own name is the save (the root), each member's name a key.
public class SaveData : RaltaRix.Lugh.Binding.FlatDataSource
{
    public GameSave save = new();
    protected override (object accessor, string memberName) GetAccessor(string key)
        => key == name ? (save, null) : typeof(GameSave).GetField(key) != null ? (save, key) : (null, null);
}

static partial class Program
{
    static GameData game;

    static DataBinding Bound(string path)
    {
        var binding = new DataBinding { path = path };
        EngineHost.Set(binding, "_dataSource", new RaltaRix.Lugh.IDataSourceProxy { value = game });
        return binding;
    }

    static TMP_Text TextObject(string name, Transform parent, Vector2 position)
        => UiObject(name, parent, position, new Vector2(200, 30)).gameObject.AddComponent<TextMeshProUGUI>();

    static void Mapping<TMapping, TProxy, TField>(FieldMap map, string key, TField field) where TMapping : IFieldMapping, new() where TProxy : new()
    {
        var mapping = new TMapping();
        var proxy = new TProxy();
        EngineHost.Set(proxy, "value", field);
        EngineHost.Set(mapping, "_key", key);
        EngineHost.Set(mapping, "_field", proxy);
        map.mappings.Add(mapping);
    }

    static void Watch(string label, Func<string> state)
    {
        var last = "";
        afterCommand += () =>
        {
            var now = state();
            if (now != last) Console.WriteLine($"{label}: {last = now}");
        };
    }

    static void BuildGameUi()
    {
        game = Make("Game").AddComponent<GameData>();

        // A panel whose displays follow the hero's data.
        var panel = UiObject("HeroPanel", canvas.transform, new Vector2(-600, 300), new Vector2(300, 200)).gameObject;
        panel.SetActive(false);
        var nameText = TextObject("NameText", panel.transform, new Vector2(0, 50));
        nameText.gameObject.AddComponent<StringDisplay>().text = nameText;
        var speedText = TextObject("SpeedText", panel.transform, new Vector2(0, 0));
        speedText.gameObject.AddComponent<FloatDisplay>().text = speedText;
        var hpBar = UiObject("HpBar", panel.transform, new Vector2(0, -50), new Vector2(200, 20), typeof(Image)).gameObject.AddComponent<RatioBarDisplay>();
        hpBar.bar = hpBar.GetComponent<Image>();
        hpBar.max = 40;
        var map = panel.AddComponent<FieldMap>();
        Mapping<StringDisplayMapping, IStringDisplayProxy, IDisplay<string>>(map, "name", nameText.GetComponent<StringDisplay>());
        Mapping<FloatDisplayMapping, IFloatDisplayProxy, IDisplay<float>>(map, "speed", speedText.GetComponent<FloatDisplay>());
        Mapping<IntDisplayMapping, IIntDisplayProxy, IDisplay<int>>(map, "hp", hpBar);
        map.staticBinding = Bound("");
        panel.SetActive(true);
        Watch("HeroPanel", () => $"name {nameText.text}, speed {speedText.text}, hp bar {hpBar.bar.fillAmount:0.##}");

        // A rollover and a toggle that write back to the data.
        var rolloverObject = UiObject("LevelRollover", canvas.transform, new Vector2(-600, 100), new Vector2(200, 20), typeof(Image)).gameObject;
        rolloverObject.SetActive(false);
        var levelBar = rolloverObject.AddComponent<RatioBarDisplay>();
        levelBar.bar = rolloverObject.GetComponent<Image>();
        levelBar.max = 10;
        var rollover = rolloverObject.AddComponent<IntRollover>();
        EngineHost.Set(rollover, "_display", new IIntDisplayProxy { value = levelBar });
        rollover.dataSource = Bound("level");
        rollover.control = Control<LughButton>("LevelButton", new Vector2(-600, 50));
        rolloverObject.SetActive(true);
        var sound = UiObject("SoundToggle", canvas.transform, new Vector2(0, -200), new Vector2(200, 50), typeof(Image)).gameObject;
        sound.SetActive(false);
        var soundToggle = sound.AddComponent<LughToggle>();
        var binder = sound.AddComponent<FieldBinder>();
        EngineHost.Set(binder, "_field", new IFieldProxy { value = soundToggle });
        binder.binding = Bound("sound");
        sound.SetActive(true);
        Watch("Game", () => $"name {game.state.name}, hp {game.state.hp}, speed {game.state.speed}, level {game.state.level}, sound {game.state.sound}");

        // A scrolling list of the hero's items: a pooled widget set of item views in a 200 x 300 viewport.
        var prefab = UiObject("ItemView", null, Vector2.zero, new Vector2(200, 100));
        prefab.gameObject.SetActive(false);
        prefab.gameObject.AddComponent<StringDisplay>().text = prefab.gameObject.AddComponent<TextMeshProUGUI>();
        var list = UiObject("ItemList", canvas.transform, new Vector2(-600, -300), new Vector2(200, 300), typeof(Image)).gameObject;
        list.SetActive(false);
        var set = list.AddComponent<WidgetSet>();
        set.source = WidgetSet.Source.POOLED;
        set.prefab = prefab;
        set.itemBinding = Bound("items");
        var scroller = list.AddComponent<LughListScroller>();
        scroller.viewport = (RectTransform)list.transform;
        EngineHost.Set(scroller, "_widgetSet", new IWidgetSetProxy { value = set });
        list.SetActive(true);
        Watch("ItemList", () => string.Join(", ", list.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponent<TMP_Text>()).Where(t => t != null).Select(t => t.text).OrderBy(t => t.Length).ThenBy(t => t)));

        // Two pages that swap.
        var pages = Make("Pages").AddComponent<LughPanelSwapper>();
        foreach (var pageName in new[] { "PageA", "PageB" })
        {
            var page = Make(pageName);
            page.SetActive(false);
            var p = page.AddComponent<LughPanel>();
            p.onOpened.AddListener(() => Console.WriteLine($"{pageName}: opened"));
            p.onClosed.AddListener(() => Console.WriteLine($"{pageName}: closed"));
            page.SetActive(true);
        }
        pages.InstantSwapTo(Named("PageA").GetComponent<LughPanel>());

        // DataTest reads and writes the save through its two sources.
        var saveData = ScriptableObject.CreateInstance<SaveData>();
        saveData.name = "Save";
        var dataTest = Make("DataTest").AddComponent<DataTest>();
        dataTest._source01.value = saveData;
        dataTest._source02.value = saveData;

        commands["data"] = a =>
        {
            var field = typeof(GameState).GetField(a[0]) ?? throw new ArgumentException($"the game has no data member '{a[0]}'");
            field.SetValue(game.state, EngineHost.Convert(string.Join(" ", a.Skip(1)), field.FieldType));
            DataBinder.I.Signal(game.state, a[0]);
        };
    }
}
