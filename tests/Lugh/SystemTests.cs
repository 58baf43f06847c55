/*
 * Checks how widgets find their event system, which input module runs, and what losing application
 * focus does. Systems are matched to widgets through actor tags and ActorZone parents, with a
 * fallback system for widgets outside any zone. Module switches follow the latest mouse or gamepad
 * input and are announced through LughContextBroadcast.
 */
using System.Collections.Generic;
using RaltaRix;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class SystemTests : LughTest
{
    [Fact]
    public void WidgetsGoToTheSystemOfTheirActorZone()
    {
        var actors = Catalog("P1", "P2");
        var one = new GameObject("One").AddComponent<LughEventSystem>();
        var two = new GameObject("Two").AddComponent<LughEventSystem>();
        one._actor = Tag(actors, "P1");
        two._actor = Tag(actors, "P2");
        var zone = new GameObject("Zone");
        zone.AddComponent<ActorZone>().actors = Tags<MultiTag>(actors, "P2");
        var inZone = new GameObject("InZone");
        inZone.transform.SetParent(zone.transform);
        var outside = new GameObject("Outside");

        // A widget under the P2 zone maps to system two, and one outside every zone gets the
        // fallback, here system one.
        Assert.Same(two, LughSystem.GetRelevant(inZone));
        Assert.Same(one, LughSystem.GetRelevant(outside));
        Assert.Same(one, LughSystem.fallback);

        // With one disabled, widgets outside the zone go to two; once two is destroyed, both
        // lookups and the fallback return null.
        one.enabled = false;
        Assert.Same(two, LughSystem.GetRelevant(outside));
        Object.DestroyImmediate(two.gameObject);
        Assert.Null(LughSystem.GetRelevant(inZone));
        Assert.Null(LughSystem.fallback);
    }

    [Fact]
    public void TheRequestedModuleTakesOverAndAFallbackRunsOtherwise()
    {
        BuildEventSystem();
        var button = Control<LughButton>("B", Vector2.zero);
        var schemes = new List<IAssetSelection>();
        var listener = new GameObject("Listener").AddComponent<Recorder<LughContextBroadcast>>();
        listener.onHandle = e => schemes.Add(e.scheme);
        // The recorder keeps the scheme of every context broadcast, so schemes[^1] is the latest
        // switch.
        LughSystem.Subscribe<LughContextBroadcast>(listener);

        EngineHost.Frame();
        // With no input yet the gamepad module is active; a mouse move hands control to the mouse
        // and broadcasts its scheme.
        Assert.Same(gamepad, system.activeModule);
        Input.mousePosition = new Vector3(960, 540);
        EngineHost.Frame();
        Assert.Same(mouse, system.activeModule);
        Assert.Same(((ILughInputModule)mouse).controlScheme, schemes[^1]);

        // A gamepad axis takes control back, and the axis is zeroed afterwards so it stops
        // claiming the gamepad.
        Input.SetAxis("Horizontal", 1);
        EngineHost.Frame();
        Assert.Same(gamepad, system.activeModule);
        Input.SetAxis("Horizontal", 0);

        Input.mousePosition = new Vector3(0, 0);
        EngineHost.Frame();
        Assert.Same(mouse, system.activeModule);
        // Once no mouse is present the gamepad runs and its scheme is broadcast, even though the
        // mouse was used last.
        Input.mousePresent = false;
        EngineHost.Frame();
        Assert.Same(gamepad, system.activeModule);
        Assert.Same(((ILughInputModule)gamepad).controlScheme, schemes[^1]);

        // With the cursor locked and the axis held, no module is active after six frames, and the
        // broadcast count taken at frame three has not grown.
        Cursor.lockState = CursorLockMode.Locked;
        Input.SetAxis("Horizontal", 1);
        EngineHost.Frames(3);
        var switches = schemes.Count;
        EngineHost.Frames(3);
        Assert.Null(system.activeModule);
        Assert.Equal(switches, schemes.Count);
    }

    [Fact]
    public void LosingFocusReleasesThePressAndStopsInput()
    {
        BuildEventSystem();
        var button = Control<LughButton>("B", Vector2.zero);
        button.onActiveOff.AddListener(() => log.Add("B active off"));
        button.onTrigger.AddListener(() => log.Add("B trigger"));
        EngineHost.Frame();
        Press("Submit");
        Assert.True(button.GetState(ILughInteractable.ACTIVATED));

        // Losing focus ends the held press within one frame, firing the active-off event without a
        // trigger.
        Application.isFocused = false;
        EngineHost.Frame();
        Assert.False(button.GetState(ILughInteractable.ACTIVATED));
        Release("Submit");
        // The release and forty frames of stick input while unfocused produce no trigger.
        Input.SetAxis("Vertical", 1);
        EngineHost.Frames(40);
        Assert.DoesNotContain("B trigger", log);
        Assert.Contains("B active off", log);

        // After focus returns, a fresh click triggers again.
        Application.isFocused = true;
        Click("Submit");
        Assert.Equal("B trigger", log[^1]);
    }
}
