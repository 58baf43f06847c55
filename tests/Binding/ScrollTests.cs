/*
 * Tests a list scroller laid out as a vertical list, a grid, a horizontal grid and a spline. The
 * checks cover which items are visible, where they sit, how partly visible items fade, and how
 * scroll and navigation events move the view. A scrollbar must track its scroller in both
 * directions, and a slot scroller must fit a moving window of items into fixed slots. The Scroller
 * helper stores the scroller and viewport in fields read by Shown and the tests.
 */
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;
using Xunit;

public class ScrollTests : BindingTest
{
    LughListScroller scroller;
    RectTransform viewport;

    /// A list scroller over ten pooled items of 200 x 100, seen through a 200 x 300 viewport.
    LughListScroller Scroller(LughListScroller.ScrollType type, System.Action<LughListScroller> setup = null, System.Action<RectTransform> itemSetup = null)
    {
        // Ten items named "item0" to "item9" feed the pooled widget set.
        hero.items = Enumerable.Range(0, 10).Select(i => $"item{i}").ToList();
        var set = PooledItems();
        itemSetup?.Invoke(set.prefab);
        // Every item built from the prefab gets a CanvasGroup driven by WeightedAlpha, so fading
        // can be read from its alpha.
        var prefabAlpha = set.prefab.gameObject.AddComponent<CanvasGroup>();
        set.prefab.gameObject.AddComponent<WeightedAlpha>().group = prefabAlpha;
        var go = new GameObject("Scroller", typeof(RectTransform));
        go.SetActive(false);
        viewport = (RectTransform)go.transform;
        viewport.sizeDelta = new Vector2(200, 300);
        scroller = go.AddComponent<LughListScroller>();
        scroller.viewport = viewport;
        scroller.scrollType = type;
        // EngineHost.Set assigns the scroller's private "_widgetSet" field.
        EngineHost.Set(scroller, "_widgetSet", new IWidgetSetProxy { value = set });
        setup?.Invoke(scroller);
        go.SetActive(true);
        // One frame runs so the layout is in place before the test asserts anything.
        EngineHost.Frame();
        return scroller;
    }

    /// <summary>
    /// Lists the text of every active child of the viewport, sorted; with single-digit names the
    /// order matches item order.
    /// </summary>
    List<string> Shown => viewport.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => TextOf((RectTransform)t)).OrderBy(s => s).ToList();

    [Fact]
    public void AListShowsTheItemsInItsViewportAndScrolls()
    {
        Scroller(LughListScroller.ScrollType.VERTICAL);
        Assert.Equal(new[] { "item0", "item1", "item2" }, Shown);
        Assert.Equal(10, scroller.steps);
        // 300 of the 1000 units of content are visible, giving a ratio of 0.3 and three items at
        // the start.
        Assert.Equal(0.3f, scroller.viewportRatio, 4);
        var first = viewport.Cast<Transform>().Select(t => (RectTransform)t).First(t => TextOf(t) == "item0");
        Assert.Equal(new Vector2(0, 100), first.anchoredPosition);
        Assert.Equal(1f, first.GetComponent<CanvasGroup>().alpha);

        var scrolled = new List<float>();
        scroller.onScroll.AddListener(scrolled.Add);
        // At 0.5 the view starts half way through the 700 units of travel, at 350. Item3 (300 to
        // 400) is half visible, so its alpha is 0.5, and item6 (600 to 700) is also half visible.
        scroller.at = 0.5f;
        Assert.Equal(new[] { "item3", "item4", "item5", "item6" }, Shown);
        var partial = viewport.Cast<Transform>().Select(t => (RectTransform)t).First(t => TextOf(t) == "item3");
        Assert.Equal(0.5f, partial.GetComponent<CanvasGroup>().alpha, 3);
        Assert.Equal(new[] { 0.5f }, scrolled);

        ((ILughEventHandler<LughScrollEvent>)scroller).Handle(new LughScrollEvent { delta = new Vector2(0, -10000) });
        Assert.Equal(1f, scroller.at);
        Assert.Equal(new[] { "item7", "item8", "item9" }, Shown.TakeLast(3));
        Assert.DoesNotContain("item5", Shown);
    }

    [Fact]
    public void AGridStacksItsItemsInRows()
    {
        // 100-wide cells in a 200-wide viewport make two columns, so ten items form 5 rows and
        // three visible rows show six items.
        Scroller(LughListScroller.ScrollType.VERTICAL_GRID, s => s.cellSize = new Vector2Int(100, 100));
        Assert.Equal(5, scroller.steps);
        Assert.Equal(new[] { "item0", "item1", "item2", "item3", "item4", "item5" }, Shown);
        var second = viewport.Cast<Transform>().Select(t => (RectTransform)t).First(t => TextOf(t) == "item1");
        Assert.Equal(new Vector2(100, 100), second.rect.size);
    }

    [Fact]
    public void AHorizontalGridNavigatesAcrossItsColumns()
    {
        // Items get a LughButton so they can be selected. In a 300-high viewport each column holds
        // three items, so item3, item6 and item9 sit in the same row.
        Scroller(LughListScroller.ScrollType.HORIZONTAL_GRID, s => s.cellSize = new Vector2Int(100, 100), item => item.gameObject.AddComponent<LughButton>());
        var system = new GameObject("System").AddComponent<LughEventSystem>();
        GameObject Item(string text) => viewport.Cast<Transform>().First(t => TextOf((RectTransform)t) == text).gameObject;
        string Nav(LughNavDirection dir)
        {
            ((ILughEventHandler<LughNavEvent>)scroller).Handle(new LughNavEvent { system = system, dir = dir });
            return TextOf((RectTransform)system.selection.transform);
        }
        system.Select(null, Item("item3"));

        Assert.Equal("item6", Nav(LughNavDirection.RIGHT));
        Assert.Equal("item9", Nav(LughNavDirection.RIGHT));
    }

    [Fact]
    public void ASplinePlacesItsItemsAlongThePath()
    {
        var path = new GameObject("Path").AddComponent<SplineContainer>();
        // The path is a straight 500-unit line along x.
        path.knots.AddRange(new[] { new float3(0, 0, 0), new float3(500, 0, 0) });
        Scroller(LughListScroller.ScrollType.SPLINE, s => s.spline = path);
        var positions = viewport.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => ((RectTransform)t).anchoredPosition.x).OrderBy(x => x).ToList();

        Assert.Equal(new[] { "item0", "item1", "item2", "item3", "item4" }, Shown);
        // The first two visible items are expected at x = 0 and x = 100.
        Assert.Equal(0f, positions[0]);
        Assert.Equal(100f, positions[1], 3);
    }

    [Fact]
    public void AScrollbarFollowsItsScroller()
    {
        Scroller(LughListScroller.ScrollType.VERTICAL);
        var bar = new GameObject("Bar", typeof(RectTransform));
        ((RectTransform)bar.transform).sizeDelta = new Vector2(20, 300);
        bar.SetActive(false);
        var scrollbar = bar.AddComponent<LughScrollbar>();
        scrollbar.handle = (RectTransform)new GameObject("Handle", typeof(RectTransform)).transform;
        scrollbar.handle.SetParent(bar.transform, false);
        scrollbar.direction = LughScrollbar.Direction.TOP_TO_BOTTOM;
        scrollbar.rowsPerStep = 1;
        bar.SetActive(true);
        scrollbar.scroller = scroller;

        // The handle takes the scroller's viewport ratio of 0.3, so on a 300-high bar it is 90
        // high.
        Assert.Equal(0.3f, scrollbar.handleRatio, 4);
        Assert.Equal(90f, scrollbar.handle.rect.height, 3);
        scroller.at = 0.5f;
        Assert.Equal(4f / 9, scrollbar.at, 4);
        ((ILughEventHandler<LughScrollEvent>)scrollbar).Handle(new LughScrollEvent { delta = new Vector2(0, -2000) });
        Assert.Equal(scroller.at, scrollbar.at, 4);
        Assert.True(scroller.at > 0.5f);
        // The scroller must still accept a new position after its scrollbar is destroyed; nothing
        // is asserted, so only an exception fails the test.
        Object.DestroyImmediate(bar);
        scroller.at = 0.2f;
    }

    [Fact]
    public void ASlotScrollerFitsAWindowOfItemsIntoItsSlots()
    {
        var go = new GameObject("Slots", typeof(RectTransform));
        go.SetActive(false);
        var slots = go.AddComponent<SlotScroller>();
        slots.slots.AddRange(Enumerable.Range(0, 3).Select(i => (RectTransform)new GameObject($"Slot{i}", typeof(RectTransform)).transform));
        var items = Enumerable.Range(0, 5).Select(i => (RectTransform)new GameObject($"Item{i}", typeof(RectTransform)).transform).ToList();
        slots.items.AddRange(items);
        go.SetActive(true);
        // At 0 the first three of the five items are active, and each is parented to the slot at
        // its position in the window.
        Assert.Equal(new[] { true, true, true, false, false }, items.Select(i => i.gameObject.activeSelf));
        Assert.Equal(slots.slots[1], items[1].parent);

        slots.at = 1f;
        // At 1 the window covers items 2 to 4, so item2 moves into slot 0.
        Assert.Equal(new[] { false, false, true, true, true }, items.Select(i => i.gameObject.activeSelf));
        Assert.Equal(slots.slots[0], items[2].parent);
        ((ILughEventHandler<LughScrollEvent>)slots).Handle(new LughScrollEvent { delta = new Vector2(0, 10) });
        Assert.Equal(0.8f, slots.at, 4);
    }
}
