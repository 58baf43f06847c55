/*
 * Static helpers that interactable controls delegate to. They keep a keyed interaction lock in
 * step with the control's own interactable flag and with enclosing CanvasGroups, and mirror named
 * bool states into a dictionary and an optional Animator. They also filter highlight and active
 * events against that lock. Initialize has to run first so that any later lock change resets the
 * visual states and signals the system. Each Process overload returns a pair: the first item is
 * whether the event continues (false while locked), and the second is whether the stored state
 * actually changed.
 */
using System.Collections.Generic;
using RaltaRix;
using UnityEngine;

namespace RaltaRix.Lugh;

public static class LughInteractableHelper
{
    private const string LOCK_SELF = "self";
    private const string LOCK_GROUP = "group";

    public static void Validate(ILughInteractable control, bool interactable)
    {
        // Update input lock with validate because serialized values persist across domain reloads.
        // Do not update in edit mode because the LughControlState editor allows control.
        if (Application.isPlaying)
        {
            UpdateSelfLock(control, interactable);
        }
    }

    public static void Initialize(ILughInteractable control)
    {
        // The lambda ignores the new lock value and re-reads the lock, so every change to any lock
        // entry resets the states.
        control.interactionLock.onValueChanged += _ => UpdateInteractableState(control);
        control.SetState("interactable", !control.interactionLock.locked);
    }

    public static (bool, bool) Process(ILughInteractable control, LughHighlightEvent eventData, bool bubbleUp = false)
    {
        // The lock converts to bool; when it is locked the event is swallowed and nothing changes.
        if (control.interactionLock) { return (false, false); }
        // A repeat of the current state still reports bubbleUp but marks no change.
        if (control.GetState("highlighted") == eventData.state) { return (bubbleUp, false); }
        control.SetState("highlighted", eventData.state);
        return (bubbleUp, true);
    }

    public static (bool, bool) Process(ILughInteractable control, LughActiveEvent eventData)
    {
        if (control.interactionLock) { return (false, false); }
        if (control.GetState("activated") == eventData.state) { return (true, false); }
        control.SetState("activated", eventData.state);
        return (true, true);
    }

    public static void SetState(Animator animator, Dictionary<string, bool> states, string state, bool value)
    {
        states.ForceSet(state, value);
        if (animator != null) { animator.SetBoolSafe(state, value); }
    }

    public static bool GetState(Animator animator, Dictionary<string, bool> states, string state)
    {
        // A key that was never set reads as false; the animator argument is not consulted.
        return states.TryGetValue(state, out var result) && result;
    }

    public static void UpdateSelfLock(ILughInteractable control, bool value)
    {
        // The "self" entry is active when the control is not interactable, e.g. value false makes
        // active true.
        var active = control.interactionLock[LOCK_SELF].active;
        // Set without validation to prevent recursion
        if (Watcher.HasChanged(ref active, !value)) { control.interactionLock[LOCK_SELF].Set(active); }
    }

    public static void UpdateGroupLock(ILughInteractable control)
    {
        // The "group" entry is active when any enclosing CanvasGroup disallows interaction.
        var group = LughUtility.ParentGroupAllowsInteraction(control.gameObject.transform);
        var active = control.interactionLock[LOCK_GROUP].active;
        // Set without validation to prevent recursion
        if (Watcher.HasChanged(ref active, !group)) { control.interactionLock[LOCK_GROUP].Set(active); }
    }

    /// <summary>
    /// Highlighted and activated are cleared on every lock change, so a control that becomes locked
    /// does not keep stale visuals.
    /// </summary>
    private static void UpdateInteractableState(ILughInteractable control)
    {
        control.SetState("interactable", !control.interactionLock.locked);
        control.SetState("highlighted", false);
        control.SetState("activated", false);
        if (control.interactionLock.locked) { LughSystem.SignalDisabled(control.gameObject); }
    }

    public static void Disable(ILughInteractable control)
    {
        LughSystem.SignalDisabled(control.gameObject);
    }

    public static void Enable(Animator animator, Dictionary<string, bool> states)
    {
        // Replays every stored state onto the animator, restoring its parameters from the
        // dictionary.
        foreach (var state in states.Keys) { animator.SetBoolSafe(state, states[state]); }
    }
}
