/*
 * Selection-lock counterpart to the interactable helper. It keeps a "self" entry and a "control"
 * entry, the latter following the control's interaction lock. It mirrors the lock into the
 * control's "selectable" state and signals the system when the selectable becomes locked. Enable
 * and Disable add it to and remove it from the navigation register.
 */
using RaltaRix;
using UnityEngine;

namespace RaltaRix.Lugh;

public static class LughSelectableHelper
{
    private const string LOCK_SELF = "self";
    private const string LOCK_CONTROL = "control";

    public static void Validate(ILughSelectable self, bool selectable)
    {
        // Update input lock with validate because serialized values persist across domain reloads.
        // Do not update in edit mode because the LughControlState editor allows control.
        if (Application.isPlaying) { UpdateSelfLock(self, selectable); }
    }

    public static void Initialize(ILughSelectable self, ILughInteractable control)
    {
        self.selectionLock.onValueChanged += _ => UpdateSelectableState(self, control);
        // Applies the current lock at once instead of waiting for the first change.
        UpdateSelectableState(self, control);
    }

    public static void UpdateSelfLock(ILughSelectable self, bool value)
    {
        var active = self.selectionLock[LOCK_SELF].active;
        if (Watcher.HasChanged(ref active, !value)) { self.selectionLock[LOCK_SELF].Set(active); }
    }

    public static void UpdateControlLock(ILughSelectable self, ILughInteractable control)
    {
        // The "control" entry is active whenever the control's interaction lock is locked.
        var isUnlockedInteractable = !control.interactionLock;
        var active = self.selectionLock[LOCK_CONTROL].active;
        if (Watcher.HasChanged(ref active, !isUnlockedInteractable)) { self.selectionLock[LOCK_CONTROL].Set(active); }
    }

    private static void UpdateSelectableState(ILughSelectable self, ILughInteractable control)
    {
        control.SetState("selectable", !self.selectionLock.locked);

        if (self.selectionLock.locked) { LughSystem.SignalDisabled(self.gameObject); }
    }

    public static void Enable(ILughSelectable self, ILughInteractable control)
    {
        LughSelectableRegister.Add(self);
        // Re-applies the state after registering, so a re-enabled selectable reflects its current
        // lock.
        UpdateSelectableState(self, control);
    }

    public static void Disable(ILughSelectable self) => LughSelectableRegister.Remove(self);

    public static bool Process(ILughInteractable control, LughSelectionEvent eventData)
    {
        // Deselection always passes; only selecting a locked control is refused. The return value
        // tells whether the state was written.
        if (eventData is { state: true } && control.interactionLock) { return false; }
        control.SetState("selected", eventData.state);
        return true;
    }
}
