/*
 * Checks the locks that take a control out of interaction and selection: a CanvasGroup turned
 * non-interactable, private serialized flags applied on enable, and a state clone that copies
 * control states into Animator bools. Some effects happen at once and others over the following
 * frames, so the tests step frames between assertions.
 */
using RaltaRix;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class LockTests : LughTest
{
    [Fact]
    public void LocksResetStatesAndMoveTheSelectionOff()
    {
        BuildEventSystem();
        var group = UiObject("Group", null, Vector2.zero, Vector2.zero, typeof(CanvasGroup));
        group.SetParent(canvas.transform, false);
        var a = Control<LughButton>("A", new Vector2(0, 100), group);
        var b = Control<LughButton>("B", Vector2.zero);
        EngineHost.Frame();
        Assert.Equal(a.gameObject, system.selection);
        Assert.True(a.GetState(ILughInteractable.HIGHLIGHTED));

        // Turning the group non-interactable locks interaction, clears the highlighted and
        // interactable states and drops the selection in the same call, before any frame runs.
        group.GetComponent<CanvasGroup>().interactable = false;
        Assert.True(a.interactionLock.locked);
        Assert.False(a.GetState(ILughInteractable.HIGHLIGHTED));
        Assert.False(a.GetState(ILughInteractable.INTERACTABLE));
        Assert.Null(system.selection);
        // The selection lock follows one frame later, and a frame after that the selection settles
        // on b, the control outside the group.
        EngineHost.Frame();
        Assert.True(a.selectionLock.locked);
        EngineHost.Frame();
        Assert.Equal(b.gameObject, system.selection);

        // Making the group interactable again frees the selection lock within a frame and marks a
        // as selectable.
        group.GetComponent<CanvasGroup>().interactable = true;
        EngineHost.Frame();
        Assert.False(a.selectionLock.locked);
        Assert.True(a.GetState(ILughSelectable.SELECTABLE));
    }

    [Fact]
    public void SerializedFlagsApplyWhenThePlayerEnablesThem()
    {
        var go = new GameObject("Controls");
        go.SetActive(false);
        var interactable = go.AddComponent<LughInteractable>();
        var selectable = go.AddComponent<LughSelectable>();
        selectable.control = interactable;
        // The private flags are written while the object is inactive, so they take effect at the
        // following activation.
        EngineHost.Set(interactable, "_interactable", false);
        EngineHost.Set(selectable, "_selectable", true);
        go.SetActive(true);

        Assert.True(interactable.interactionLock.locked);
        Assert.False(interactable.GetState(ILughInteractable.INTERACTABLE));
        // The new value applies only after a disable and enable cycle plus a frame; then the
        // selectable is unlocked and listed in the register.
        EngineHost.Set(interactable, "_interactable", true);
        go.SetActive(false);
        go.SetActive(true);
        EngineHost.Frame();
        Assert.False(selectable.selectionLock.locked);
        Assert.Contains(selectable, LughSelectableRegister.all);
    }

    [Fact]
    public void AStateCloneMirrorsTheStatesIntoAnAnimator()
    {
        BuildEventSystem();
        var button = Control<LughButton>("B", Vector2.zero);
        var animator = button.gameObject.AddComponent<Animator>();
        // With autoFill set and these three bool parameters present, the clone drives each one
        // from the matching button state, as the asserts after Press and Release show.
        foreach (var p in new[] { "interactable", "highlighted", "activated" })
            animator.AddParameter(p, AnimatorControllerParameterType.Bool);
        var clone = button.gameObject.AddComponent<LughStateClone>();
        clone.animator = animator;
        clone.autoFill = true;

        EngineHost.Frame();
        Press("Submit");
        Assert.True(animator.GetBool("interactable"));
        Assert.True(animator.GetBool("highlighted"));
        Assert.True(animator.GetBool("activated"));
        Release("Submit");
        Assert.False(animator.GetBool("activated"));
    }
}
