/*
 * Drives panels through instant and animated open and close, checking their states and events. A
 * stacker must leave only its top panel interactable and instantiate copies of prefab panels. A
 * swapper must either close the old panel before opening the next or run both transitions at once.
 * Animated transitions advance only as EngineHost steps frames, so the frame counts set how far
 * each transition has run.
 */
using System.Collections.Generic;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class PanelTests : LughTest
{
    /// <summary>
    /// Builds an inactive panel with a CanvasGroup and, optionally, an Animator with an "opened"
    /// bool, then logs its four events prefixed with its name. The object is activated only after
    /// everything is wired.
    /// </summary>
    LughPanel Panel(string name, Transform parent = null, bool animated = false)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup));
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent);
        var panel = go.AddComponent<LughPanel>();
        panel.canvasGroup = go.GetComponent<CanvasGroup>();
        if (animated)
        {
            panel.animator = go.AddComponent<Animator>();
            panel.animator.AddParameter("opened", AnimatorControllerParameterType.Bool);
        }
        foreach (var (e, text) in new[] { (panel.onOpen, "open"), (panel.onOpened, "opened"), (panel.onClose, "close"), (panel.onClosed, "closed") })
            e.AddListener(() => log.Add($"{name} {text}"));
        go.SetActive(true);
        return panel;
    }

    [Fact]
    public void APanelOpensAndClosesAtOnceOrThroughItsAnimator()
    {
        var panel = Panel("P");
        // A new panel starts CLOSED and deactivates its own object, even though the helper
        // activated it.
        Assert.Equal(LughPanel.State.CLOSED, panel.state);
        Assert.False(panel.gameObject.activeSelf);

        panel.InstantOpen();
        Assert.Equal(LughPanel.State.OPENED, panel.state);
        Assert.True(panel.canvasGroup.blocksRaycasts);
        panel.InstantClose();
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(new[] { "P open", "P opened", "P close", "P closed" }, log);

        var animated = Panel("A", animated: true);
        animated.TransitionOpen();
        Assert.True(animated.isInTransition);
        Assert.True(animated.animator.GetBool("opened"));
        // Raycasts stay blocked off while the open transition runs and come back once the panel
        // reaches OPENED.
        Assert.False(animated.canvasGroup.blocksRaycasts);
        EngineHost.Frames(30);
        Assert.Equal(LughPanel.State.OPENING, animated.state);
        EngineHost.Frames(35);
        Assert.Equal(LughPanel.State.OPENED, animated.state);
        Assert.True(animated.canvasGroup.blocksRaycasts);

        // Closing twice produces only one close/closed pair, and the callback runs after "closed".
        animated.Close(false, p => log.Add("callback"));
        animated.Close(false);
        EngineHost.Frames(70);
        Assert.Equal(LughPanel.State.CLOSED, animated.state);
        Assert.False(animated.gameObject.activeSelf);
        // GetRange(4, 5) skips the four entries logged by panel P.
        Assert.Equal(new[] { "A open", "A opened", "A close", "A closed", "callback" }, log.GetRange(4, 5));
    }

    [Fact]
    public void AStackerLetsOnlyTheTopPanelTakeInput()
    {
        var stacker = new GameObject("Stacker", typeof(RectTransform)).AddComponent<LughPanelStacker>();
        stacker.onEnter.AddListener(() => log.Add("enter"));
        stacker.onExit.AddListener(() => log.Add("exit"));
        var first = Panel("First");
        var prefab = Panel("Dialog");

        // INSTANCE mode stacks the given panel itself, while the default mode stacks a new copy
        // parented under the stacker.
        stacker.Stack(first, true, LughPanelStacker.Mode.INSTANCE);
        var dialog = stacker.Stack(prefab, true);
        Assert.NotSame(prefab, dialog);
        Assert.Equal(stacker.transform, dialog.transform.parent);
        Assert.Equal(2, stacker.depth);
        Assert.False(first.interactable);
        // IsIn is true for the prefab even though only its copy is on the stack.
        Assert.True(stacker.IsIn(prefab));
        Assert.True(stacker.IsIn(first, recursive: true));

        // Destacking a panel that is not on top leaves the depth at 2.
        stacker.Destack(first);
        Assert.Equal(2, stacker.depth);
        stacker.DestackTopmost(true);
        // The copy is destroyed only after a frame passes, so Unity's null check is needed to see
        // it gone.
        EngineHost.Frame();
        Assert.True(dialog == null);
        Assert.True(first.interactable);
        stacker.DestackAll(true);
        Assert.Equal(0, stacker.depth);
        // Entering and leaving the stack each fire once, however many panels were pushed.
        Assert.Equal(new[] { "enter", "exit" }, log.FindAll(l => l is "enter" or "exit"));

        var opening = Panel("Opening", animated: true);
        stacker.Stack(opening, false, LughPanelStacker.Mode.INSTANCE);
        stacker.Stack(prefab, false);
        EngineHost.Frames(70);
        // Even after its open animation has had time to finish, the lower panel stays
        // non-interactable under the dialog.
        Assert.False(opening.interactable);
    }

    [Fact]
    public void ASwapperClosesThePreviousPanelBeforeOrWhileTheNextOpens()
    {
        var swapper = new GameObject("Swapper").AddComponent<LughPanelSwapper>();
        var a = Panel("A", animated: true);
        var b = Panel("B", animated: true);
        swapper.InstantSwapTo(a);
        Assert.Equal(LughPanel.State.OPENED, a.state);

        swapper.TransitionSwapTo(b);
        // The sequential swap closes A first while B stays closed, and B starts opening only once
        // A is fully closed.
        Assert.Equal((LughPanel.State.CLOSING, LughPanel.State.CLOSED), (a.state, b.state));
        EngineHost.Frames(70);
        Assert.Equal((LughPanel.State.CLOSED, LughPanel.State.OPENING), (a.state, b.state));
        EngineHost.Frames(70);
        Assert.Equal(LughPanel.State.OPENED, b.state);

        swapper.SwapTo(a, false, false);
        // With these arguments both transitions run at the same time, and the swapper tracks the
        // current and previous panels.
        Assert.Equal((LughPanel.State.OPENING, LughPanel.State.CLOSING), (a.state, b.state));
        Assert.Same(a, swapper.currentPanel);
        Assert.Same(b, swapper.previousPanel);
        // Swapping to null leaves no current panel.
        swapper.SwapTo(null, true, false);
        Assert.Null(swapper.currentPanel);
    }
}
