/*
 * Checks pointer input on a vertical scrollbar and a button. The fixture places a 40 by 400 bar at
 * the screen centre with an 80-high handle and gives the mouse module Click as its only focus
 * action. The tests scroll over and off the bar, drag the handle, and compare the positions
 * carried by gamepad and mouse press events.
 */
using RaltaRix.Lugh;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PointerTests : LughTest
{
    LughScrollbar scrollbar;

    public PointerTests()
    {
        BuildEventSystem();
        // A vertical bar 40 x 400 at the screen's centre, bottom to top, with a handle a fifth of its height.
        var bar = UiObject("Bar", canvas.transform, Vector2.zero, new Vector2(40, 400), typeof(Image));
        bar.gameObject.SetActive(false);
        scrollbar = bar.gameObject.AddComponent<LughScrollbar>();
        scrollbar.handle = UiObject("Handle", bar, Vector2.zero, new Vector2(40, 80));
        scrollbar.direction = LughScrollbar.Direction.BOTTOM_TO_TOP;
        scrollbar.anchoring = LughScrollbar.Anchoring.PIVOT;
        scrollbar.scrollSpeedMult = 0.1f;
        bar.gameObject.SetActive(true);
        EngineHost.Set(mouse, "focusActions", new System.Collections.Generic.List<string> { "Click" });
    }

    [Fact]
    public void ScrollGoesToTheObjectUnderThePointer()
    {
        Input.mousePosition = new Vector3(960, 540);
        // Two scroll units times the 0.1 speed multiplier move the bar to 0.2.
        Input.Scroll(new Vector2(0, -2));
        EngineHost.Frame();
        Assert.Equal(0.2f, scrollbar.at, 4);

        // Scrolling away from the bar leaves its value unchanged, since scrolling reaches only the
        // object under the pointer.
        Input.mousePosition = new Vector3(100, 100);
        Input.Scroll(new Vector2(0, -2));
        EngineHost.Frame();
        Assert.Equal(0.2f, scrollbar.at, 4);
    }

    [Fact]
    public void DraggingTheBarMovesItsHandleToThePointer()
    {
        // The handle travels ±160 around the centre, which is half the 400 bar minus half the 80
        // handle. A press 160 above the centre therefore gives at 1 and a handle at y 160.
        Input.mousePosition = new Vector3(960, 700);
        EngineHost.Frame();
        Input.SetButton("Fire1", true);
        EngineHost.Frame();
        Assert.Equal(1f, scrollbar.at, 3);
        Assert.Equal(160f, scrollbar.handle.localPosition.y, 3);

        // Dragging to y 400 puts the handle 140 below the centre: (−140 + 160) / 320 = 0.0625.
        // Being off the bar horizontally does not stop the drag.
        Input.mousePosition = new Vector3(1200, 400);
        EngineHost.Frame();
        Assert.Equal(0.0625f, scrollbar.at, 4);
        Input.SetButton("Fire1", false);
        EngineHost.Frame();
        // After the button is released, moving the pointer no longer changes the value.
        Input.mousePosition = new Vector3(960, 740);
        EngineHost.Frame();
        Assert.Equal(0.0625f, scrollbar.at, 4);
    }

    [Fact]
    public void ButtonEventsCarryTheScreenPosition()
    {
        var button = Control<LughButton>("B", new Vector2(100, 200));
        var active = button.gameObject.AddComponent<Recorder<LughActiveEvent>>();
        EngineHost.Frame();
        Press("Submit");
        // A gamepad press reports the button's screen point, which is the centre (960, 540) plus
        // its offset (100, 200).
        Assert.Equal(new Vector2(1060, 740), active.events[0].position);

        Release("Submit");
        Input.mousePosition = new Vector3(1000, 730);
        EngineHost.Frame();
        Press("Fire1");
        // A mouse press reports the pointer position instead.
        Assert.Equal(new Vector2(1000, 730), active.events[^1].position);
    }
}
