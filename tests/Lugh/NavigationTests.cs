/*
 * Checks gamepad navigation among four buttons: a column A, B and C spaced 100 units apart, and R
 * placed 400 to the right of B. The stick moves the selection after a delay, repeats while held
 * and ignores small values. Navigation modes, wrap-around, explicit links, nav groups, actor zones
 * and nav triggers each change which target a move picks. Each Stick call is a separate push.
 */
using RaltaRix;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class NavigationTests : LughTest
{
    LughButton a, b, c, right;

    public NavigationTests()
    {
        BuildEventSystem();
        a = Control<LughButton>("A", new Vector2(0, 100));
        b = Control<LughButton>("B", new Vector2(0, 0));
        c = Control<LughButton>("C", new Vector2(0, -100));
        right = Control<LughButton>("R", new Vector2(400, 0));
        EngineHost.Frame();
    }

    /// Holds the stick for the frames, then lets it go.
    void Stick(string axis, float value, int frames)
    {
        Input.SetAxis(axis, value);
        EngineHost.Frames(frames);
        // Zeroing the axis and running one more frame ends the push, so the next call starts a
        // fresh press rather than continuing a hold.
        Input.SetAxis(axis, 0);
        EngineHost.Frame();
    }

    GameObject Selected => system.selection;

    [Fact]
    public void TheStickMovesAfterTheDelayThenRepeatsOutsideTheDeadZone()
    {
        Assert.Equal(a.gameObject, Selected);
        Input.SetAxis("Vertical", -1);
        // Twenty frames of holding down still leave A selected; the first step arrives by frame
        // 32, and the repeat six frames later reaches C.
        EngineHost.Frames(20);
        Assert.Equal(a.gameObject, Selected);
        EngineHost.Frames(12);
        Assert.Equal(b.gameObject, Selected);
        EngineHost.Frames(6);
        Assert.Equal(c.gameObject, Selected);
        // C is the bottom of the column, so a further hold moves nowhere.
        Stick("Vertical", -1, 10);
        Assert.Equal(c.gameObject, Selected);

        // A push of 0.5 up for five frames moves nothing, while 0.7 for a single frame moves up
        // one, so the dead-zone threshold lies between the two.
        Stick("Vertical", 0.5f, 5);
        Assert.Equal(c.gameObject, Selected);
        Stick("Vertical", 0.7f, 1);
        Assert.Equal(b.gameObject, Selected);
        // A one-frame push right reaches R, level with B, and a push left comes back to B.
        Input.SetAxis("Horizontal", 1);
        EngineHost.Frame();
        Assert.Equal(right.gameObject, Selected);
        Input.SetAxis("Horizontal", -1);
        EngineHost.Frame();
        Assert.Equal(b.gameObject, Selected);
    }

    [Fact]
    public void ModesWrapAroundAndExplicitLinksDecideTheTarget()
    {
        // R is taken out of navigation and A only moves horizontally, so a long downward hold from
        // A goes nowhere.
        right.navigation.mode = LughNavMode.NONE;
        a.navigation.mode = LughNavMode.HORIZONTAL;
        Stick("Vertical", -1, 40);
        Assert.Equal(a.gameObject, Selected);

        // Vertical mode with wrapAround sends an up push from the top of the column to C at the
        // bottom.
        a.navigation.mode = LughNavMode.VERTICAL;
        a.navigation.wrapAround = true;
        Stick("Vertical", 1, 1);
        Assert.Equal(c.gameObject, Selected);

        // An explicit link overrides the layout: up from C goes to R rather than B.
        c.navigation.mode = LughNavMode.EXPLICIT;
        c.navigation.selectOnUp = right;
        Stick("Vertical", 1, 1);
        Assert.Equal(right.gameObject, Selected);

        // R's explicit left link points at A, which is no longer selectable, so the move is
        // dropped instead of falling back to B.
        right.navigation.mode = LughNavMode.EXPLICIT;
        right.navigation.selectOnLeft = a;
        a.selectableSelf = false;
        Stick("Horizontal", -1, 1);
        Assert.Equal(right.gameObject, Selected);
    }

    [Fact]
    public void ANavGroupKeepsNavigationInsideAndEntersItsDefault()
    {
        var group = new GameObject("Group");
        group.SetActive(false);
        var scope = group.AddComponent<LughNavGroup>();
        // The scope lists B and C with C as the default, and it is filled while the group is
        // inactive so it is in place when the group activates.
        Serialized<ILughSelectableProxy.IList>(scope, "_staticScope").Add(b);
        Serialized<ILughSelectableProxy.IList>(scope, "_staticScope").Add(c);
        Serialized<ILughSelectableProxy>(scope, "_defaultControl").value = c;
        group.SetActive(true);
        c.onTrigger.AddListener(() => log.Add("C trigger"));

        // Entering selects the default C, and Submit then triggers it.
        scope.Enter();
        Assert.Equal(c.gameObject, Selected);
        Click("Submit");
        Assert.Contains("C trigger", log);
        EngineHost.Frames(30);

        // Down from C, up past B and right toward R all stay inside the scope; only the up push
        // from C to B moves.
        Stick("Vertical", -1, 1);
        Assert.Equal(c.gameObject, Selected);
        Stick("Vertical", 1, 1);
        Assert.Equal(b.gameObject, Selected);
        Stick("Vertical", 1, 1);
        Assert.Equal(b.gameObject, Selected);
        Stick("Horizontal", 1, 1);
        Assert.Equal(b.gameObject, Selected);
    }

    [Fact]
    public void ControlsOfAnotherActorAreSkipped()
    {
        var actors = Catalog("P1", "P2");
        // The system acts for P1 while B sits inside a zone for P2.
        system._actor = Tag(actors, "P1");
        var zone = UiObject("Zone", canvas.transform, Vector2.zero, new Vector2(1000, 1000));
        zone.gameObject.AddComponent<ActorZone>().actors = Tags<MultiTag>(actors, "P2");
        b.transform.SetParent(zone, true);

        // Holding down from A skips B and lands on C, and the mouse over B at the screen centre
        // gives no focus.
        Stick("Vertical", -1, 40);
        Assert.Equal(c.gameObject, Selected);
        Input.mousePosition = new Vector3(960, 540);
        EngineHost.Frame();
        Assert.Null(system.focus);
    }

    [Fact]
    public void ANavTriggerTakesItsDirectionsOverFromNavigation()
    {
        // The trigger claims left and down on A: those pushes fire its events and leave A selected
        // with its highlight, as the log shows, while a right push still navigates to R.
        var trigger = a.gameObject.AddComponent<LughNavTrigger>();
        trigger.directions = LughNavTrigger.Directions.LEFT | LughNavTrigger.Directions.DOWN;
        trigger.onTriggerDown.AddListener(() => log.Add("down"));
        trigger.onTriggerLeft.AddListener(() => log.Add("left"));

        Stick("Vertical", -1, 33);
        Stick("Horizontal", -1, 1);
        Stick("Horizontal", 1, 1);

        Assert.Equal(new[] { "A highlight on", "down", "left", "A highlight off", "R highlight on" }, log);
        trigger.interactable = a;
        a.interactableSelf = false;
        // With A no longer interactable, a left push from R reaches B.
        Stick("Horizontal", -1, 1);
        Assert.Equal(b.gameObject, Selected);
    }
}
