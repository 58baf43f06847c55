/*
 * Drives three stacked controls, buttons A and B and toggle T spaced 100 units apart, through the
 * gamepad and the mouse. The fixture logs triggers and toggles, and the tests assert both the
 * selection or focus and the exact order of events in the log.
 */
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class UiTests : LughTest
{
    LughButton a, b;
    LughToggle toggle;

    public UiTests()
    {
        BuildEventSystem();
        a = Control<LughButton>("A", new Vector2(0, 100));
        b = Control<LughButton>("B", new Vector2(0, 0));
        toggle = Control<LughToggle>("T", new Vector2(0, -100));
        a.onTrigger.AddListener(() => log.Add("A trigger"));
        b.onTrigger.AddListener(() => log.Add("B trigger"));
        toggle.onToggle.AddListener(v => log.Add($"T {v}"));
    }

    [Fact]
    public void GamepadNavigationMovesTheSelectionAndSubmitTriggersIt()
    {
        // After the first frame the gamepad module is active and A is selected.
        EngineHost.Frame();
        Assert.Same(gamepad, system.activeModule);
        Assert.Equal(a.gameObject, system.selection);

        Input.SetAxis("Vertical", -1);
        // Holding down for 31 frames moves one step to B, and the log shows the highlight passing
        // over before B triggers.
        EngineHost.Frames(31);
        Input.SetAxis("Vertical", 0);
        Assert.Equal(b.gameObject, system.selection);
        Click("Submit");
        Assert.Equal(new[] { "A highlight on", "A highlight off", "B highlight on", "B trigger" }, log);

        // A single frame of down, released the next frame, moves on to the toggle.
        Input.SetAxis("Vertical", -1);
        EngineHost.Frame();
        Input.SetAxis("Vertical", 0);
        EngineHost.Frame();
        Assert.Equal(toggle.gameObject, system.selection);
        Click("Submit");
        Assert.True(toggle.value);
        Assert.Contains("T True", log);
    }

    [Fact]
    public void TheMouseHighlightsAndClicksTheControlUnderIt()
    {
        // (960, 440) is 100 below the centre, over T, so the mouse becomes active and T gains
        // focus.
        Input.mousePosition = new Vector3(960, 440);
        EngineHost.Frame();
        Assert.Same(mouse, system.activeModule);
        Assert.Equal(toggle.gameObject, system.focus);

        Click();
        Assert.True(toggle.value);

        // (1000, 650) lies over A, 110 above the centre; the log shows T losing its highlight
        // before A gains it and triggers on the click.
        Input.mousePosition = new Vector3(1000, 650);
        EngineHost.Frame();
        Click();
        Assert.Equal(new[] { "T highlight on", "T True", "T highlight off", "A highlight on", "A trigger" }, log);

        // Off every control the focus is null, and the click adds nothing after A's highlight
        // loss.
        Input.mousePosition = new Vector3(10, 10);
        EngineHost.Frame();
        Assert.Null(system.focus);
        Click();
        Assert.Equal("A highlight off", log[^1]);
    }
}
