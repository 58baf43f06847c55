/*
 * Tests binding the hero's members to UI in both directions: FieldBinder, WidgetBinder and a
 * FieldMap with a static binding push values into displays and write control changes back, and
 * DataBinder's Bind, Mirror, Free and Signal are tested directly. Each UI object is set up while
 * inactive, with its serialized fields filled through EngineHost.Set, and the tests expect its
 * values to show once it is activated. Change writes a member and signals it, so each later
 * assertion checks whether a binding is still live.
 */
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class BinderTests : BindingTest
{
    [Fact]
    public void AFieldBinderShowsItsMemberAndAControlWritesItBack()
    {
        var text = Text("Speed", out var go);
        var display = go.AddComponent<FloatDisplay>();
        display.text = text;
        var binder = go.AddComponent<FieldBinder>();
        EngineHost.Set(binder, "_field", new IFieldProxy { value = display });
        binder.binding = Binding("speed");
        go.SetActive(true);
        // Shows hero.speed, which starts at 1.5f.
        Assert.Equal("1.5", text.text);
        Change("speed", 2.25f);
        Assert.Equal("2.25", text.text);

        var toggleObject = new GameObject("Sound");
        toggleObject.SetActive(false);
        var toggle = toggleObject.AddComponent<LughToggle>();
        var toggleBinder = toggleObject.AddComponent<FieldBinder>();
        EngineHost.Set(toggleBinder, "_field", new IFieldProxy { value = toggle });
        toggleBinder.binding = Binding("sound");
        toggleObject.SetActive(true);
        Assert.True(toggle.value);
        // Try on the control writes false back into hero.sound through the same binder.
        toggle.Try(false);
        Assert.False(hero.sound);
        Change("sound", true);
        Assert.True(toggle.value);

        go.SetActive(false);
        Change("speed", 9f);
        // Deactivating the object let go of its binding, so the change to 9 is not shown.
        Assert.Equal("2.25", text.text);
    }

    [Fact]
    public void AWidgetBinderFillsTheFieldMapAndLetsGoWhenDisabled()
    {
        var card = Card(out var name, out var speed);
        var binder = card.AddComponent<WidgetBinder>();
        binder.widget = (RectTransform)card.transform;
        // An empty path binds to the hero itself, and the map's keys name and speed pick its
        // members.
        binder.binding = Binding("");
        card.SetActive(true);
        Assert.Equal(("Ayla", "1.5"), (name.text, speed.text));

        Change("name", "Bram");
        Assert.Equal("Bram", name.text);
        binder.enabled = false;
        Change("name", "Cai");
        Assert.Equal("Bram", name.text);
    }

    [Fact]
    public void AFieldMapWithAStaticBindingFollowsItsData()
    {
        var card = Card(out var name, out var speed);
        var map = card.GetComponent<FieldMap>();
        map.staticBinding = Binding("");
        card.SetActive(true);
        Assert.Equal(("Ayla", "1.5"), (name.text, speed.text));
        Assert.Equal(new[] { "name", "speed" }, map.Keys());
        // A string display has no control side, so only Display finds the name field.
        Assert.Null(map.Control<string>("name"));
        Assert.NotNull(map.Display<string>("name"));

        map.SetAll(ReflectionExplorer.Build(new Hero { name = "Dov" }));
        Assert.Equal("Dov", name.text);
        Change("speed", 3f);
        Assert.Equal("3", speed.text);
        card.SetActive(false);
        Change("speed", 4f);
        Assert.Equal("3", speed.text);
    }

    [Fact]
    public void AFieldMapWithAMappingLeftUnassignedLetsGoWhenDisabled()
    {
        var card = Card(out _, out var speed);
        var map = card.GetComponent<FieldMap>();
        map.staticBinding = Binding("");
        // This mapping's field proxy holds nothing, yet deactivating must still let go of the
        // speed binding, which stays at 1.5 after the change to 4.
        AddUnassignedMapping(map, "maxHp");
        card.SetActive(true);

        card.SetActive(false);
        Change("speed", 4f);
        Assert.Equal("1.5", speed.text);
    }

    [Fact]
    public void TheBinderLinksMirrorsAndCallsBack()
    {
        var hp = ReflectionExplorer.Build(hero, "hp");
        var maxHp = ReflectionExplorer.Build(hero, "maxHp");
        var calls = new List<int>();
        // Free below passes this local function again, and the two delegates are equal because
        // their method and target match.
        void OnHp(EndPoint p) => calls.Add(p.source.Get<int>());

        DataBinder.I.Bind(hp, OnHp);
        DataBinder.I.Bind(hp, maxHp);
        Assert.Equal(2, DataBinder.I.Count(hp));
        Assert.Equal(1, DataBinder.I.Count(hp, DataLinks.CALLBACK));
        Change("hp", 35);
        // hp's link copies 35 into maxHp, which started at 40, and the callback sees 35 once.
        Assert.Equal(35, hero.maxHp);
        Assert.Equal(new[] { 35 }, calls);

        var levelCalls = 0;
        var level = ReflectionExplorer.Build(hero, "level");
        DataBinder.I.Bind(level, _ => levelCalls++);
        DataBinder.I.Mirror(ReflectionExplorer.Build(hero, "name"), level);
        Change("name", "Eda");
        // Mirroring name onto level makes a change to name signal level, so level's callback runs
        // once.
        Assert.Equal(1, levelCalls);

        DataBinder.I.Signal(hero, "");
        DataBinder.I.Free(hp, OnHp);
        DataBinder.I.Free(maxHp);
        Change("hp", 10);
        Assert.Equal(35, hero.maxHp);
        // calls still holds only 35, so the test expects neither the empty-member signal nor the
        // later change to reach the freed callback.
        Assert.Single(calls);
        Assert.Equal(0, DataBinder.I.Count(hp));
    }

    [Fact]
    public void FreeingTheSourceOfAOneWayLinkLetsGoOfItsTarget()
    {
        var title = ReflectionExplorer.Build(hero, "Title");
        var text = Text("Title", out var go);
        var display = go.AddComponent<StringDisplay>();
        display.text = text;
        var field = FieldMapExplorer.Build(display);
        DataBinder.I.Bind(title, field);

        DataBinder.I.Free(title);

        // Freeing only the source also removes the link from the target's count.
        Assert.Equal(0, DataBinder.I.Count(field));
        Assert.Equal(0, DataBinder.I.Count(title));
    }
}
