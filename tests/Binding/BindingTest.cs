using System.Collections.Generic;
using RaltaRix.Lugh;
using TMPro;
using UnityEngine;

/// The game's data for the binding tests: a plain object, reached through a data source component.
public class Hero
{
    public int hp = 30;
    public int maxHp = 40;
    public float speed = 1.5f;
    public string name = "Ayla";
    public bool sound = true;
    public int level = 3;
    public int selected = 1;
    public List<string> items = new() { "sword", "shield", "bow", "axe" };
    public List<Hero> party = new();
    public Dictionary<string, int> stats = new() { ["str"] = 5, ["dex"] = 7 };
    public string Title => "Sir " + name;
}

/// A game's data source over a plain object, as the inspector assigns it to a DataBinding.
public class HeroSource : MonoBehaviour, IDataSource
{
    public object data;
    public DataPoint root => ReflectionExplorer.Build(data);
}

public abstract class BindingTest : LughTest
{
    protected readonly Hero hero = new();
    protected readonly HeroSource source;

    protected BindingTest()
    {
        source = new GameObject("Data").AddComponent<HeroSource>();
        source.data = hero;
    }

    /// A binding to a member of the hero, with its source set as the inspector sets it.
    protected DataBinding Binding(string path)
    {
        var binding = new DataBinding { path = path };
        EngineHost.Set(binding, "_dataSource", new IDataSourceProxy { value = source });
        return binding;
    }

    protected void Change<T>(string member, T value)
    {
        RaltaRix.ReflectionUtils.SetValue(hero, member, value);
        DataBinder.I.Signal(hero, member);
    }

    /// An inactive object with a text, for a display to write into.
    protected TMP_Text Text(string name, out GameObject go)
    {
        go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go.AddComponent<TextMeshProUGUI>();
    }

    /// A card: a field map over a name and a speed display, for a hero.
    protected GameObject Card(out TMPro.TMP_Text name, out TMPro.TMP_Text speed)
    {
        var card = new GameObject("Card", typeof(RectTransform));
        card.SetActive(false);
        name = Text("Name", out var nameObject);
        nameObject.transform.SetParent(card.transform);
        nameObject.AddComponent<StringDisplay>().text = name;
        nameObject.SetActive(true);
        speed = Text("Speed", out var speedObject);
        speedObject.transform.SetParent(card.transform);
        speedObject.AddComponent<FloatDisplay>().text = speed;
        speedObject.SetActive(true);
        var map = card.AddComponent<FieldMap>();
        var nameMapping = new StringDisplayMapping();
        EngineHost.Set(nameMapping, "_key", "name");
        EngineHost.Set(nameMapping, "_field", new IStringDisplayProxy { value = nameObject.GetComponent<StringDisplay>() });
        var speedMapping = new FloatDisplayMapping();
        EngineHost.Set(speedMapping, "_key", "speed");
        EngineHost.Set(speedMapping, "_field", new IFloatDisplayProxy { value = speedObject.GetComponent<FloatDisplay>() });
        map.mappings.Add(nameMapping);
        map.mappings.Add(speedMapping);
        return card;
    }

    /// Adds a mapping to the map whose field is left empty, as in an inspector not filled in.
    protected static void AddUnassignedMapping(FieldMap map, string key)
    {
        var unassigned = new FloatDisplayMapping();
        EngineHost.Set(unassigned, "_key", key);
        EngineHost.Set(unassigned, "_field", new IFloatDisplayProxy());
        map.mappings.Add(unassigned);
    }

    /// An item view: a text with a string display, and no field map.
    protected static RectTransform ItemPrefab(float height = 100)
    {
        var prefab = new GameObject("Item", typeof(RectTransform));
        prefab.SetActive(false);
        var display = prefab.AddComponent<StringDisplay>();
        display.text = prefab.AddComponent<TextMeshProUGUI>();
        var rt = (RectTransform)prefab.transform;
        rt.sizeDelta = new Vector2(200, height);
        return rt;
    }

    protected static string TextOf(RectTransform widget) => widget.GetComponent<TMP_Text>().text;

    protected WidgetSet PooledItems(string path = "items")
    {
        var go = new GameObject("Set", typeof(RectTransform));
        go.SetActive(false);
        var set = go.AddComponent<WidgetSet>();
        set.source = WidgetSet.Source.POOLED;
        set.prefab = ItemPrefab();
        set.itemBinding = Binding(path);
        go.SetActive(true);
        return set;
    }
}
