/*
 * Checks components that react to broadcast actions and to the active control scheme. The fixture
 * tags the gamepad and mouse modules with the Gamepad and Mouse schemes, and UseMouse and
 * UseGamepad each make one module active with a single frame of input. Action triggers, contextual
 * shortcuts, hints and mutables then show, hide, lock and trigger as the scheme changes.
 */
using System.Collections.Generic;
using RaltaRix;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class ShortcutTests : LughTest
{
    TagCatalog schemes;
    LughButton button;

    public ShortcutTests()
    {
        schemes = Catalog("Gamepad", "Mouse");
        BuildEventSystem(go =>
        {
            ((ILughInputModule)gamepad).controlScheme.CopyFrom(Tag(schemes, "Gamepad"));
            ((ILughInputModule)mouse).controlScheme.CopyFrom(Tag(schemes, "Mouse"));
        });
        button = Control<LughButton>("B", Vector2.zero);
    }

    void UseMouse()
    {
        // A one-pixel move is enough to make the mouse module active.
        Input.mousePosition += new Vector3(1, 1);
        EngineHost.Frame();
    }

    void UseGamepad()
    {
        Input.SetAxis("Horizontal", 1);
        EngineHost.Frame();
        // The axis is zeroed after the frame, so the push lasts a single frame.
        Input.SetAxis("Horizontal", 0);
    }

    [Fact]
    public void AnActionTriggerAnswersItsBroadcastActionAndConsumesIt()
    {
        var first = new GameObject("First").AddComponent<LughActionTrigger>();
        var second = new GameObject("Second").AddComponent<LughActionTrigger>();
        first.action = second.action = "Cancel";
        first.onTrigger.AddListener(() => log.Add("first"));
        second.onTrigger.AddListener(() => log.Add("second"));
        EngineHost.Frame();

        // Both triggers listen to Cancel, yet only the first fires because it consumes the
        // broadcast. The log also holds highlight entries, hence the filter.
        Click("Cancel");
        Assert.Equal(new[] { "first" }, log.FindAll(l => l is "first" or "second"));

        // Tying the first trigger to a button that is not interactable silences it, so the
        // broadcast reaches the second.
        first.interactable = button;
        button.interactableSelf = false;
        Click("Cancel");
        Assert.Equal(new[] { "first", "second" }, log.FindAll(l => l is "first" or "second"));
    }

    [Fact]
    public void AContextualShortcutShowsAndLocksUnderItsSchemes()
    {
        var go = new GameObject("Shortcut");
        go.SetActive(false);
        var shortcut = go.AddComponent<LughContextualShortcut>();
        shortcut.interactable = button;
        // The shortcut applies only under the Gamepad scheme.
        shortcut.controlSchemes = Tags<MultiTag>(schemes, "Gamepad");
        shortcut.regularVisual = new GameObject("Regular");
        shortcut.shortcutVisual = new GameObject("Hint");
        shortcut.onTrigger.AddListener(() => log.Add("shortcut"));
        go.SetActive(true);

        // Under Gamepad the hint visual replaces the regular one, the button is selection-locked
        // and Cancel fires the shortcut.
        UseGamepad();
        Assert.True(shortcut.shortcutVisual.activeSelf);
        Assert.False(shortcut.regularVisual.activeSelf);
        Assert.True(button.selectionLock.locked);
        Click("Cancel");
        Assert.Contains("shortcut", log);

        // Switching to the mouse hides the hint and releases the lock.
        UseMouse();
        Assert.False(shortcut.shortcutVisual.activeSelf);
        Assert.False(button.selectionLock.locked);

        UseGamepad();
        // Deactivating the shortcut while Gamepad is active also releases the lock.
        go.SetActive(false);
        Assert.False(button.selectionLock.locked);
    }

    [Fact]
    public void HintsAndMutablesFollowTheActiveScheme()
    {
        var go = new GameObject("Mutable");
        go.SetActive(false);
        var hintVisual = new GameObject("Visual");
        var hint = go.AddComponent<ContextHint>();
        hint.controlSchemes = Tags<MultiTag>(schemes, "Mouse");
        hint.visuals.Add(hintVisual);
        var mutable = go.AddComponent<LughMutable>();
        mutable.interactable = button;
        mutable.selectable = button;
        mutable.lockInteractable = mutable.lockSelectable = mutable.useSetState = true;
        mutable.setState = "muted";
        mutable.controlSchemes = Tags<MultiTag>(schemes, "Gamepad", "Mouse");
        go.SetActive(true);
        // Before any input the gamepad module is active, so the Mouse hint is hidden, and the
        // mutable, listed for both schemes, already locks the button.
        Assert.Same(gamepad, system.activeModule);
        Assert.False(hintVisual.activeSelf);
        Assert.True(button.interactionLock.locked);

        UseMouse();
        Assert.True(hintVisual.activeSelf);
        Assert.True(button.interactionLock.locked);
        // Narrowing the schemes to Gamepad is picked up on the next scheme change; after switching
        // to the mouse, the button is free of both locks.
        mutable.controlSchemes = Tags<MultiTag>(schemes, "Gamepad");
        UseGamepad();
        UseMouse();
        Assert.False(button.interactionLock.locked);
        Assert.False(button.selectionLock.locked);

        // Back under Gamepad the button is locked again and carries the muted state, and
        // deactivation removes both.
        UseGamepad();
        Assert.True(button.interactionLock.locked);
        Assert.True(button.GetState("muted"));
        go.SetActive(false);
        Assert.False(button.interactionLock.locked);
        Assert.False(button.GetState("muted"));
    }
}
