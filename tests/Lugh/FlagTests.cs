/*
 * Checks the UI flags drawn from a TagCatalog that is registered through a LughSettings resource
 * named "Lugh". LughSystem keeps a flag active while any owner holds it. LughFlagControl and
 * LughFlagPanelControl switch lock, activation or panel state according to patterns of flags
 * matched against the active set. Filter builds a UiFlags loaded from the catalog with the named
 * flags switched on.
 */
using System.Linq;
using RaltaRix;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class FlagTests : LughTest
{
    TagCatalog flags;

    public FlagTests()
    {
        flags = Catalog("Menu", "Pause");
        var settings = ScriptableObject.CreateInstance<LughSettings>();
        settings.uiFlags = flags;
        EngineHost.AddResource("Lugh", settings);
    }

    UiFlags Filter(params string[] names)
    {
        var filter = new UiFlags();
        filter.LoadCatalog();
        foreach (var n in names) filter[n] = true;
        return filter;
    }

    [Fact]
    public void AFlagStaysActiveWhileAnyOwnerHoldsIt()
    {
        var changes = 0;
        var listener = new GameObject("Listener").AddComponent<Recorder<LughFlagChangeBroadcast>>();
        listener.onHandle = _ => changes++;
        LughSystem.Subscribe<LughFlagChangeBroadcast>(listener);
        var menu = Tag(flags, "Menu");
        // Two separate owner objects, so their holds on Menu are counted apart.
        object first = "first", second = "second";

        LughSystem.SetFlag(first, menu, true);
        LughSystem.SetFlags(second, Filter("Menu", "Pause"), true);
        Assert.Equal(new[] { "Menu", "Pause" }, LughSystem.activeFlags.Select(f => f.name).OrderBy(n => n));
        LughSystem.SetFlag(first, menu, false);
        // First's release leaves Menu active because second still holds it. assets[0] is the first
        // catalog entry.
        Assert.Contains(flags.assets[0], LughSystem.activeFlags);
        LughSystem.ReleaseFlags(second, Filter("Menu", "Pause"));
        Assert.Empty(LughSystem.activeFlags);
        LughSystem.ReleaseFlag(first, menu);
        // Three broadcasts match the calls that change the active set: Menu on, Pause on, and both
        // off on second's release. The release at 627 and the final release of a flag already
        // cleared change nothing.
        Assert.Equal(3, changes);
    }

    [Fact]
    public void FlagControlsFollowTheirPatterns()
    {
        var go = new GameObject("Hint");
        go.SetActive(false);
        var button = go.AddComponent<LughButton>();
        var control = go.AddComponent<LughFlagControl>();
        control.interactable = button;
        // The defaults make the object active but not live, so the button starts locked.
        control.defaultActive = LughFlagControl.State.ON;
        control.defaultLive = LughFlagControl.State.OFF;
        control.patterns.Add(new LughFlagControl.Record { filter = Filter("Menu"), live = LughFlagControl.State.ON });
        control.patterns.Add(new LughFlagControl.Record { filter = Filter("Menu", "Pause"), active = LughFlagControl.State.OFF });
        go.SetActive(true);
        Assert.True(button.interactionLock.locked);

        // The Menu pattern sets live on and unlocks the button, and the Menu-plus-Pause pattern
        // does not match while Pause is off.
        LughSystem.SetFlag(this, Tag(flags, "Menu"), true);
        Assert.False(button.interactionLock.locked);
        Assert.True(go.activeSelf);
        // With both flags set, the second pattern switches the object off, and clearing Pause
        // brings it back.
        LughSystem.SetFlag(this, Tag(flags, "Pause"), true);
        Assert.False(go.activeSelf);
        LughSystem.SetFlag(this, Tag(flags, "Pause"), false);
        Assert.True(go.activeSelf);
    }

    [Fact]
    public void APanelOpensWhileItsFlagIsSet()
    {
        var go = new GameObject("Panel");
        go.SetActive(false);
        var panel = go.AddComponent<LughPanel>();
        // keepActive lets the panel's object stay active while it is closed.
        panel.keepActive = true;
        var control = go.AddComponent<LughFlagPanelControl>();
        control.panel = panel;
        control.defaultOpen = LughFlagPanelControl.State.OFF;
        control.patterns = new() { new LughFlagPanelControl.Record { filter = Filter("Menu"), open = LughFlagPanelControl.State.ON } };
        go.SetActive(true);
        Assert.Equal(LughPanel.State.CLOSED, panel.state);

        LughSystem.SetFlag(this, Tag(flags, "Menu"), true);
        Assert.Equal(LughPanel.State.OPENED, panel.state);
        LughSystem.ReleaseFlag(this, Tag(flags, "Menu"));
        // Releasing the flag starts closing, and the panel reaches CLOSED one frame later.
        Assert.Equal(LughPanel.State.CLOSING, panel.state);
        EngineHost.Frame();
        Assert.Equal(LughPanel.State.CLOSED, panel.state);
    }
}
