/*
 * Tests rollovers that step a bound value through a range or a set of widgets and write the result
 * back. Float and int rollovers clamp, wrap when looping, quantise incoming values and honour an
 * apply callback. A set rollover shows only the selected widget inside its viewport. Interaction
 * locks on the control and its sub-controls must survive disabling and re-enabling. The old
 * rollover list is checked with fixed items and with an empty provider.
 */
using System.Collections.Generic;
using System.Linq;
using RaltaRix;
using RaltaRix.Lugh;
using TMPro;
using UnityEngine;
using Xunit;

public class RolloverTests : BindingTest
{
    TMP_Text text;
    GameObject go;
    LughButton control, sub;

    /// <summary>
    /// Each test gets a fresh text object, which is also the host for the rollover, plus a control
    /// button and a sub-control button.
    /// </summary>
    public RolloverTests()
    {
        text = Text("Rollover", out go);
        control = new GameObject("Control").AddComponent<LughButton>();
        sub = new GameObject("Sub").AddComponent<LughButton>();
    }

    /// <summary>
    /// Configures a float rollover over 0 to 2 in steps of 0.5. EngineHost.Set assigns its private
    /// "_display" field.
    /// </summary>
    FloatRollover Floats()
    {
        var display = go.AddComponent<FloatDisplay>();
        display.text = text;
        var rollover = go.AddComponent<FloatRollover>();
        EngineHost.Set(rollover, "_display", new IFloatDisplayProxy { value = display });
        rollover.control = control;
        rollover.subControls = new ILughInteractableProxy.IList { sub };
        rollover.minValue = 0;
        rollover.maxValue = 2;
        rollover.step = 0.5f;
        return rollover;
    }

    [Fact]
    public void AFloatRolloverStepsWrapsAndWritesBack()
    {
        var rollover = Floats();
        rollover.dataSource = Binding("speed");
        go.SetActive(true);
        EngineHost.Frame();
        // The bound speed of 1.5 is shown as "1.5" after one frame.
        Assert.Equal("1.5", text.text);

        // Next moves 1.5 to the maximum 2. Once looping is on, Next wraps 2 to 0, and Previous
        // wraps 0 back to 2.
        rollover.Next();
        Assert.Equal(2f, hero.speed);
        rollover.loop = true;
        rollover.Next();
        Assert.Equal(0f, hero.speed);
        rollover.Previous();
        Assert.Equal(2f, hero.speed);
        // An incoming 0.74 is snapped to the nearest step and written back: 0.74 / 0.5 = 1.48
        // rounds to 1, giving 0.5.
        Change("speed", 0.74f);
        Assert.Equal(0.5f, hero.speed);
        Assert.Equal("0.5", text.text);

        // The callback resets the result to the control's current value, so Try(1) is refused and
        // the value stays 0.5.
        rollover.onApply = p => p.result = p.control.value;
        rollover.Try(1f);
        Assert.Equal(0.5f, rollover.value);
        rollover.onApply = null;
        rollover.Try(1f);
        Assert.Equal(1f, hero.speed);
    }

    [Fact]
    public void AFloatRolloverLocksItsSubControlsAgainWhenReenabled()
    {
        var rollover = Floats();
        go.SetActive(true);
        // Making the rollover non-interactable locks both the control and its sub-control.
        rollover.interactable = false;
        Assert.True(sub.interactionLock.locked);
        Assert.True(control.interactionLock.locked);

        // Deactivating releases the sub-control's lock, and reactivating applies it again.
        go.SetActive(false);
        Assert.False(sub.interactionLock.locked);
        go.SetActive(true);
        Assert.True(sub.interactionLock.locked);
    }

    [Fact]
    public void AnIntRolloverWritesBackTheQuantisedValue()
    {
        var display = go.AddComponent<Zenlevik.Ui.RatioBarDisplay>();
        display.bar = go.AddComponent<UnityEngine.UI.Image>();
        display.max = 10;
        var rollover = go.AddComponent<IntRollover>();
        EngineHost.Set(rollover, "_display", new IIntDisplayProxy { value = display });
        rollover.control = control;
        rollover.dataSource = Binding("level");
        go.SetActive(true);
        // With a maximum of 10, the bar fill shows level / max; the test expects 0.3 here, with
        // precision 4.
        Assert.Equal(0.3f, display.bar.fillAmount, 4);

        // An incoming 12 is clamped to the maximum of 10, and that value is written back to the
        // hero.
        Change("level", 12);
        Assert.Equal(10, hero.level);
        Assert.Equal(10, rollover.value);
        rollover.Previous();
        Assert.Equal(9, hero.level);
    }

    /// <summary>
    /// Builds an inactive WidgetSet, fills its serialized "_toggles" list with count fresh views,
    /// then activates it.
    /// </summary>
    WidgetSet StaticViews(int count, Transform parent, out List<RectTransform> views)
    {
        var setObject = new GameObject("Views", typeof(RectTransform));
        setObject.SetActive(false);
        var set = setObject.AddComponent<WidgetSet>();
        views = Serialized<List<RectTransform>>(set, "_toggles");
        for (var i = 0; i < count; i++) views.Add((RectTransform)new GameObject($"View{i}", typeof(RectTransform)).transform);
        setObject.SetActive(true);
        return set;
    }

    [Fact]
    public void ASetRolloverShowsOnlyTheSelectedWidget()
    {
        var set = StaticViews(3, null, out var views);
        var rollover = go.AddComponent<SetRollover>();
        rollover.widgetSet = set;
        rollover.viewport = (RectTransform)go.transform;
        rollover.dataSource = Binding("selected");
        rollover.control = control;
        go.SetActive(true);
        // selected 1 activates only view 1 and moves it under the rollover's viewport.
        Assert.Equal(new[] { false, true, false }, views.Select(v => v.gameObject.activeSelf));
        Assert.Equal(go.transform, views[1].parent);

        rollover.Next();
        Assert.Equal(2, hero.selected);
        Assert.Equal(new[] { false, false, true }, views.Select(v => v.gameObject.activeSelf));
        // Without looping, Next at the last view stays at 2; with looping it wraps to 0, and
        // Previous wraps back to 2.
        rollover.Next();
        Assert.Equal(2, hero.selected);
        rollover.loop = true;
        rollover.Next();
        Assert.Equal(0, hero.selected);
        rollover.Previous();
        Assert.Equal(2, rollover.value);
        Change("selected", 1);
        Assert.Equal(new[] { false, true, false }, views.Select(v => v.gameObject.activeSelf));

        rollover.subControls = new ILughInteractableProxy.IList { sub };
        rollover.interactable = false;
        // The lock must hold after the set refreshes and after the rollover is deactivated and
        // reactivated.
        set.Refresh(false);
        Assert.True(sub.interactionLock.locked);
        go.SetActive(false);
        go.SetActive(true);
        Assert.True(sub.interactionLock.locked);
    }

    [Fact]
    public void AnOldRolloverListShowsOneOfItsItems()
    {
        var items = Enumerable.Range(0, 3).Select(i => (RectTransform)new GameObject($"Item{i}", typeof(RectTransform)).transform).ToList();
        go.transform.SetParent(null);
        var list = go.AddComponent<RolloverListOLD>();
        list.viewport = (RectTransform)go.transform;
        list.items.AddRange(items);
        list.defaultIndex = 1;
        go.SetActive(true);
        // defaultIndex 1 makes item 1 the only visible item at start.
        Assert.Equal(new[] { false, true, false }, items.Select(i => i.gameObject.activeSelf));

        list.Next();
        list.Next();
        Assert.Equal(2, list.selected);
        Assert.Equal(new[] { false, false, true }, items.Select(i => i.gameObject.activeSelf));

        // With the provider as source and an empty item list, stepping leaves the selection at -1.
        hero.items.Clear();
        list.source = LughItemSource.PROVIDER;
        list.widgetSet = PooledItems();
        list.Previous();
        Assert.Equal(-1, list.selected);
    }
}
