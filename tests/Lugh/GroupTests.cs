/*
 * Covers group-level controls built over three LughToggles under one host. These are LughTabGroup
 * with panels, ToggleGroup over a ToggleSet, and ToggleGroup02 and TabGroup over a WidgetSet whose
 * views expose a "selected" field. It also covers LughPattern presets, GuiInitializer and
 * TimelineFx. The constructor leaves the host inactive, and each test wires its components before
 * activating it so their enable-time setup sees the finished configuration.
 */
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class GroupTests : LughTest
{
    LughToggle[] toggles;
    GameObject host;

    public GroupTests()
    {
        host = new GameObject("Group", typeof(RectTransform));
        host.SetActive(false);
        toggles = Enumerable.Range(0, 3).Select(i =>
        {
            var rt = UiObject($"T{i}", host.transform, Vector2.zero, new Vector2(10, 10));
            return rt.gameObject.AddComponent<LughToggle>();
        }).ToArray();
    }

    /// <summary>
    /// Snapshot of the three toggle values, in toggle order.
    /// </summary>
    bool[] Values => toggles.Select(t => t.value).ToArray();

    /// <summary>
    /// Activates the panel's object before returning it, so the panel is set up when a test first
    /// uses it.
    /// </summary>
    LughPanel Panel(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var panel = go.AddComponent<LughPanel>();
        go.SetActive(true);
        return panel;
    }

    [Fact]
    public void ATabGroupKeepsOneTabOnAndOpensItsPanel()
    {
        var group = host.AddComponent<LughTabGroup>();
        var panels = new List<LughPanel>();
        foreach (var t in toggles)
        {
            var tab = new LughTabGroup.Tab { panel = Panel(t.name + "Panel") };
            EngineHost.Set(tab, "_toggle", new IBoolControlProxy { value = t });
            panels.Add(tab.panel);
            group.tabs.Add(tab);
        }
        // The default tab is toggle 0, but toggle 1 is preset on through "_value", and the
        // expected state shows the preset winning at activation.
        EngineHost.Set(group, "_defaultTab", new IBoolControlProxy { value = toggles[0] });
        EngineHost.Set(toggles[1], "_value", true);
        host.SetActive(true);
        Assert.Equal(new[] { false, true, false }, Values);
        Assert.Equal(LughPanel.State.OPENED, panels[1].state);

        toggles[2].Try(true);
        // One frame lets the other panels finish closing.
        EngineHost.Frame();
        Assert.Equal(new[] { false, false, true }, Values);
        Assert.Equal(new[] { LughPanel.State.CLOSED, LughPanel.State.CLOSED, LughPanel.State.OPENED }, panels.Select(p => p.state));
        // Turning off the only active tab is refused, so one tab always stays on.
        toggles[2].Try(false);
        Assert.Equal(new[] { false, false, true }, Values);
        // Next from the last tab wraps to the first, and Prev wraps back.
        group.Next();
        Assert.Equal(new[] { true, false, false }, Values);
        group.Prev();
        Assert.Equal(new[] { false, false, true }, Values);
    }

    [Fact]
    public void AToggleGroupAppliesItsPolicyToAToggleSet()
    {
        var set = host.AddComponent<ToggleSet>();
        foreach (var t in toggles) Serialized<IBoolControlProxy.IList>(set, "_toggles").Add(t);
        var group = host.AddComponent<ToggleGroup>();
        group._toggleSet.value = set;
        // Under ONE_TO_ONE exactly one toggle is on, starting from defaultToggle 2.
        EngineHost.Set(group, "_policy", ToggleGroup.Policy.ONE_TO_ONE);
        group.defaultToggle = 2;
        host.SetActive(true);
        Assert.Equal(new[] { false, false, true }, Values);

        toggles[0].Try(true);
        Assert.Equal(new[] { true, false, false }, Values);
        // Neither the toggle nor a direct Deselect on the set can clear the last selection.
        toggles[0].Try(false);
        Assert.Equal(new[] { true, false, false }, Values);
        set.Deselect(0);
        Assert.Equal(new[] { true, false, false }, Values);
        Assert.Equal(0, set.Selection());
    }

    /// A static widget set over the toggles, each behind a field map with a "selected" control.
    WidgetSet WidgetSetOfToggles()
    {
        // Each toggle gets a FieldMap whose BoolControlMapping exposes the toggle under the key
        // "selected". The returned set has no views, and callers add them to "_toggles".
        foreach (var t in toggles)
        {
            var map = t.gameObject.AddComponent<FieldMap>();
            var mapping = new BoolControlMapping();
            EngineHost.Set(mapping, "_key", "selected");
            EngineHost.Set(mapping, "_field", new IBoolControlProxy { value = t });
            map.mappings.Add(mapping);
        }
        return host.AddComponent<WidgetSet>();
    }

    [Fact]
    public void AWidgetToggleGroupSelectsThroughTheSetsFields()
    {
        var group = host.AddComponent<ToggleGroup02>();
        var set = WidgetSetOfToggles();
        foreach (var t in toggles) Serialized<List<RectTransform>>(set, "_toggles").Add((RectTransform)t.transform);
        group._widgetSet.value = set;
        EngineHost.Set(group, "_policy", ToggleGroup02.Policy.ONE_TO_ONE);
        group.defaultToggle = 1;
        host.SetActive(true);
        // The extra frame comes before the default selection is checked.
        EngineHost.Frame();
        Assert.Equal(new[] { false, true, false }, Values);

        toggles[2].Try(true);
        Assert.Equal(new[] { false, false, true }, Values);
        // The selected toggle refuses to turn off under ONE_TO_ONE.
        toggles[2].Try(false);
        Assert.True(toggles[2].value);
    }

    [Fact]
    public void ATabGroupOfWidgetsStepsItsField()
    {
        var set = WidgetSetOfToggles();
        foreach (var t in toggles) Serialized<List<RectTransform>>(set, "_toggles").Add((RectTransform)t.transform);
        var tabs = host.AddComponent<TabGroup>();
        EngineHost.Set(tabs, "_widgetSet", new IWidgetSetProxy { value = set });
        tabs.fieldKey = "selected";
        host.SetActive(true);

        // From all off, Prev selects the first toggle, and each Next moves one along.
        tabs.Prev();
        Assert.Equal(new[] { true, false, false }, Values);
        tabs.Next();
        Assert.Equal(new[] { false, true, false }, Values);
        tabs.Next();
        Assert.Equal(new[] { false, false, true }, Values);
        // With rollover on, Next from the last toggle wraps to the first.
        tabs.rollover = true;
        tabs.Next();
        Assert.Equal(new[] { true, false, false }, Values);
    }

    [Fact]
    public void APatternAppliesAndReleasesItsPreset()
    {
        var open = Panel("Open");
        var closed = Panel("Closed");
        // The "closed" panel starts open so the pattern has something to close.
        closed.InstantOpen();
        var pattern = host.AddComponent<LughPattern>();
        pattern.open.Add(open);
        pattern.closed.Add(closed);
        pattern.inactive.Add((RectTransform)toggles[0].transform);
        var interactable = new GameObject("Locked").AddComponent<LughInteractable>();
        pattern.locked.Add(interactable);
        host.SetActive(true);

        pattern.Apply();
        // Applying twice and releasing once must restore everything, so a repeated Apply does not
        // stack.
        pattern.Apply();
        EngineHost.Frame();
        Assert.Equal((LughPanel.State.OPENED, LughPanel.State.CLOSED), (open.state, closed.state));
        Assert.False(toggles[0].gameObject.activeSelf);
        Assert.True(interactable.interactionLock.locked);

        // Release reopens the "closed" panel, closes "open", reactivates the toggle and unlocks
        // the interactable.
        pattern.Release();
        EngineHost.Frame();
        Assert.Equal((LughPanel.State.CLOSED, LughPanel.State.OPENED), (open.state, closed.state));
        Assert.True(toggles[0].gameObject.activeSelf);
        Assert.False(interactable.interactionLock.locked);
    }

    class Part : MonoBehaviour, IGuiComponent
    {
        public int inits;
        /// <summary>
        /// Counts each Init call.
        /// </summary>
        public void Init() => inits++;
    }

    [Fact]
    public void AnInitializerInitializesItsPartsOnEachEnable()
    {
        var parts = toggles.Select(t => t.gameObject.AddComponent<Part>()).ToArray();
        host.AddComponent<GuiInitializer>();
        host.SetActive(true);
        host.SetActive(false);
        host.SetActive(true);

        // Two activations of the host mean two Init calls on every part.
        Assert.Equal(new[] { 2, 2, 2 }, parts.Select(p => p.inits));
    }

    [Fact]
    public void ATimelineEffectPlaysOrJumpsToTheEnd()
    {
        var go = new GameObject("Fx");
        var fx = go.AddComponent<TimelineFx>();
        EngineHost.Send(fx, "Reset");
        fx.open = ScriptableObject.CreateInstance<PlayableAsset>();
        fx.close = ScriptableObject.CreateInstance<PlayableAsset>();
        fx.close.duration = 0.5;

        // An instant open jumps straight to the end with no transition, so time and evaluatedTime
        // both read 1.0.
        fx.SetState(true, instant: true);
        Assert.False(fx.inTransition);
        Assert.Equal((1.0, 1.0), (fx.director.time, fx.director.evaluatedTime));

        fx.SetState(false);
        Assert.True(fx.inTransition);
        Assert.Same(fx.close, fx.director.playableAsset);
        // The 0.5-second close is still running after 20 frames and done after 31. That holds for
        // any per-frame step between about 0.0162 and 0.025 seconds, and the director then rests
        // at 0.5.
        EngineHost.Frames(20);
        Assert.True(fx.inTransition);
        EngineHost.Frames(11);
        Assert.False(fx.inTransition);
        Assert.Equal(0.5, fx.director.time);
    }
}
