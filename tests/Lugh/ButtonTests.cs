/*
 * Drives a LughButton through simulated input frames. A press over the button activates it, moving
 * the pointer off deactivates it, and a release over it triggers. Quick repeated clicks raise the
 * trigger count, a locked button ignores input, and LughHoldable reports hold progress. The
 * constructor builds the event system, places the button, writes activation and trigger callbacks
 * into the shared log and runs one frame so the setup settles.
 */
using System.Linq;
using RaltaRix;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class ButtonTests : LughTest
{
    LughButton button;
    Recorder<LughTriggerEvent> triggers;

    public ButtonTests()
    {
        BuildEventSystem();
        button = Control<LughButton>("B", Vector2.zero);
        triggers = button.gameObject.AddComponent<Recorder<LughTriggerEvent>>();
        button.onActiveOn.AddListener(() => log.Add("active on"));
        button.onActiveOff.AddListener(() => log.Add("active off"));
        button.onTrigger.AddListener(() => log.Add("trigger"));
        EngineHost.Frame();
    }

    [Fact]
    public void APressActivatesAndItsReleaseOverTheButtonTriggers()
    {
        // The pointer at (960, 540) is over the button and at (10, 10) is off it.
        Input.mousePosition = new Vector3(960, 540);
        EngineHost.Frame();
        Press("Fire1");
        Assert.True(button.GetState(ILughInteractable.ACTIVATED));
        Input.mousePosition = new Vector3(10, 10);
        EngineHost.Frame();
        Assert.False(button.GetState(ILughInteractable.ACTIVATED));
        Input.mousePosition = new Vector3(960, 540);
        EngineHost.Frame();
        Assert.True(button.GetState(ILughInteractable.ACTIVATED));
        Release("Fire1");
        // Entries mentioning highlight are filtered out so that only the activation and trigger
        // order is compared.
        Assert.Equal(new[] { "active on", "active off", "active on", "active off", "trigger" }, log.Where(l => !l.Contains("highlight")));

        log.Clear();
        // A press that ends away from the button must not trigger.
        Press("Fire1");
        Input.mousePosition = new Vector3(10, 10);
        EngineHost.Frame();
        Release("Fire1");
        Assert.DoesNotContain("trigger", log);

        // Fire2 is mapped to the "Alt" action and added to the mouse's focusActions. With Fire2
        // held across the Fire1 press, the sequence must still end in a trigger.
        input.actionMappings.Add(new ActionMapping { input = "Fire2", action = "Alt" });
        Serialized<System.Collections.Generic.List<string>>(mouse, "focusActions").Add("Alt");
        Press("Fire2");
        Input.mousePosition = new Vector3(960, 540);
        Press("Fire1");
        Release("Fire2");
        Release("Fire1");
        Assert.Equal("trigger", log.Last(l => !l.Contains("highlight")));
    }

    [Fact]
    public void QuickClicksCountUp()
    {
        Click("Submit");
        Click("Submit");
        Click("Submit");
        // The three submits close together count 1, 2, 3. A 30-frame gap before the fourth resets
        // the count to 1.
        EngineHost.Frames(30);
        Click("Submit");

        Assert.Equal(new[] { 1, 2, 3, 1 }, triggers.events.Select(e => e.count));
    }

    [Fact]
    public void ALockedButtonNeitherActivatesNorTriggers()
    {
        // While locked, a click logs neither activation nor trigger, and after unlocking one frame
        // passes before the next click counts.
        button.interactableSelf = false;
        Click("Submit");
        Assert.Empty(log.Where(l => !l.Contains("highlight")));
        button.interactableSelf = true;
        EngineHost.Frame();
        Click("Submit");
        Assert.Equal("trigger", log[^1]);
    }

    [Fact]
    public void AHoldCompletesAfterItsTimeAndReportsProgress()
    {
        var holdable = button.gameObject.AddComponent<LughHoldable>();
        holdable.interactable = button;
        // The hold completes at 0.5 with a 0.1 delay, and useSetState lets the button's "held"
        // state be checked.
        holdable.completion = 0.5f;
        holdable.useDelay = true;
        holdable.delay = 0.1f;
        holdable.useSetState = true;
        holdable.onHold.AddListener(() => log.Add("hold"));
        holdable.onComplete.AddListener(() => log.Add("complete"));
        holdable.onCancel.AddListener(() => log.Add("cancel"));
        holdable.onRelease.AddListener(() => log.Add("release"));
        var progress = 0f;
        holdable.onProgress.AddListener(p => progress = p);

        // Three frames stay inside the delay, so no hold starts at all.
        Press("Submit", 3);
        Release("Submit");
        Assert.DoesNotContain("hold", log);

        // After 25 frames the hold has begun but not finished, with progress between 0.4 and 0.8,
        // so releasing cancels it.
        Press("Submit", 25);
        Assert.True(holdable.isHeld);
        Assert.InRange(progress, 0.4f, 0.8f);
        Release("Submit");
        Assert.Equal(new[] { "hold", "cancel", "release" }, log.Where(l => l is "hold" or "complete" or "cancel" or "release"));

        log.Clear();
        // After 45 frames the hold completes and "held" is set on the button, and the release
        // clears it again.
        Press("Submit", 45);
        Assert.True(button.GetState("held"));
        Release("Submit");
        Assert.Equal(new[] { "hold", "complete", "release" }, log.Where(l => l is "hold" or "complete" or "cancel" or "release"));
        Assert.False(button.GetState("held"));

        Press("Submit", 25);
        // Locking the button partway through a hold ends it.
        button.interactableSelf = false;
        Release("Submit");
        Assert.False(holdable.isHeld);
    }
}
