/*
 * Tests the display components one at a time, each added to a test object and given its value
 * either directly with Set or through IField with a data point. Several are sent Reset before use,
 * after which they work on their object's own Image or text without those being assigned. Set
 * reports whether the shown value changed. The indexed displays fall back to their invalid entry
 * for DataPoint.INVALID and, as the color case shows, for an index beyond their records.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevik.Ui;

public class DisplayTests : BindingTest
{
    /// <summary>
    /// The child is active under its parent, so both children of the child displays below start out
    /// shown.
    /// </summary>
    GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return go;
    }

    [Fact]
    public void TextAndBoolDisplaysShowTheirValues()
    {
        var text = Text("T", out var go);
        go.SetActive(true);
        var floats = go.AddComponent<FloatDisplay>();
        floats.text = text;
        Assert.True(floats.Set(0.5f));
        // The same value again returns false, since nothing changes.
        Assert.False(floats.Set(0.5f));
        var strings = go.AddComponent<StringDisplay>();
        EngineHost.Send(strings, "Reset");
        // strings.text was never assigned, so this write reaches the sibling text only through the
        // Reset sent above.
        Assert.True(strings.Set("hi"));
        Assert.Equal("hi", text.text);

        var children = go.AddComponent<BoolChildDisplay>();
        children.childTrue = (RectTransform)Child("On", go.transform).transform;
        children.childFalse = (RectTransform)Child("Off", go.transform).transform;
        children.Set(false);
        // false shows childFalse and hides childTrue.
        Assert.Equal((false, true), (children.childTrue.gameObject.activeSelf, children.childFalse.gameObject.activeSelf));
        var toggled = go.AddComponent<ToggledChildDisplay>();
        toggled.visualTrue = children.childTrue;
        toggled.visualFalse = children.childFalse;
        toggled.Set(true);
        // ToggledChildDisplay drives the same two children, so true turns both back.
        Assert.Equal((true, false), (children.childTrue.gameObject.activeSelf, children.childFalse.gameObject.activeSelf));

        var virtualDisplay = go.AddComponent<BoolVirtualDisplay>();
        virtualDisplay.onChange.AddListener(v => log.Add($"change {v}"));
        virtualDisplay.onTrue.AddListener(() => log.Add("true"));
        ((IField)virtualDisplay).Set(ReflectionExplorer.Build(hero, "sound"));
        // sound is true, so onChange fires with True and then onTrue fires.
        Assert.Equal(new[] { "change True", "true" }, log);

        var raw = go.AddComponent<RawTextDisplay>();
        raw.Set("raw");
        Assert.Equal("raw", text.text);

        var gone = Text("Gone", out var goneObject);
        Object.DestroyImmediate(goneObject);
        var own = Text("Own", out var ownObject);
        var stale = ownObject.AddComponent<RawTextDisplay>();
        stale.asTmp = gone;
        ownObject.SetActive(true);
        // asTmp points at a destroyed text, and the display is expected to write into its own
        // object's text instead.
        stale.Set("own");
        Assert.Equal("own", own.text);
    }

    [Fact]
    public void ImageDisplaysUseTheirIndexesAndFallbacks()
    {
        var go = new GameObject("Image", typeof(RectTransform), typeof(Image));
        var image = go.GetComponent<Image>();
        Sprite a = new Sprite(), b = new Sprite(), none = new Sprite();

        var sprites = go.AddComponent<SpriteDisplay>();
        EngineHost.Send(sprites, "Reset");
        Assert.True(sprites.Set(a));
        sprites.nullSprite = none;
        sprites.Set(null);
        Assert.Same(none, image.sprite);
        sprites.nullSprite = null;
        sprites.Set(null);
        // With nullSprite left empty, a null sprite hides the Image by disabling it.
        Assert.False(image.enabled);

        var boolSprite = go.AddComponent<BoolSpriteDisplay>();
        EngineHost.Send(boolSprite, "Reset");
        boolSprite.trueSprite = a;
        boolSprite.falseSprite = b;
        boolSprite.Set(false);
        Assert.Same(b, image.sprite);

        var spriteIndex = ScriptableObject.CreateInstance<SpriteIndex>();
        spriteIndex.records.AddRange(new[] { a, b });
        spriteIndex.invalidSprite = none;
        var indexedSprite = go.AddComponent<IndexedSpriteDisplay>();
        EngineHost.Send(indexedSprite, "Reset");
        indexedSprite.index = spriteIndex;
        indexedSprite.Set(1);
        Assert.Same(b, image.sprite);
        indexedSprite.Set(DataPoint.INVALID);
        // DataPoint.INVALID picks invalidSprite.
        Assert.Same(none, image.sprite);

        var colorIndex = ScriptableObject.CreateInstance<ColorIndex>();
        colorIndex.records.Add(new Color(1, 0, 0));
        colorIndex.invalidColor = Color.black;
        var indexedColor = go.AddComponent<IndexedColorDisplay>();
        EngineHost.Send(indexedColor, "Reset");
        indexedColor.index = colorIndex;
        indexedColor.Set(0);
        Assert.Equal(new Color(1, 0, 0), image.color);
        indexedColor.Set(5);
        // Index 5 is past the single record, so invalidColor is used.
        Assert.Equal(Color.black, image.color);
        var colors = go.AddComponent<ColorDisplay>();
        EngineHost.Send(colors, "Reset");
        colors.Set(DataPoint.INVALID);
        // A plain ColorDisplay shows white for an invalid point, replacing the black set above.
        Assert.Equal(Color.white, image.color);

        var children = go.AddComponent<IndexedChildDisplay>();
        children.records.AddRange(Enumerable.Range(0, 3).Select(i => (RectTransform)Child($"C{i}", go.transform).transform));
        children.Set(1);
        // Only the child at index 1 stays active.
        Assert.Equal(new[] { false, true, false }, children.records.Select(r => r.gameObject.activeSelf));
    }

    [Fact]
    public void ARatioBarShowsFloatsAndInts()
    {
        var go = new GameObject("Bar", typeof(RectTransform), typeof(Image));
        var bar = go.AddComponent<RatioBarDisplay>();
        EngineHost.Send(bar, "Reset");
        bar.max = 40;

        ((IField)bar).Set(ReflectionExplorer.Build(hero, "speed"));
        // A speed of 1.5 over a max of 40 gives 0.0375.
        Assert.Equal(1.5f / 40, go.GetComponent<Image>().fillAmount);
        ((IField)bar).Set(ReflectionExplorer.Build(hero, "hp"));
        // An int works too: an hp of 30 over 40 gives 0.75.
        Assert.Equal(0.75f, go.GetComponent<Image>().fillAmount);
        ((IField)bar).Set(DataPoint.INVALID);
        // An invalid point empties the bar.
        Assert.Equal(0f, go.GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void ASetDisplayRefreshesItsWidgetSetOnANewPoint()
    {
        var go = new GameObject("Set", typeof(RectTransform));
        go.SetActive(false);
        var set = go.AddComponent<WidgetSet>();
        var display = go.AddComponent<SetDisplay>();
        EngineHost.Send(display, "Reset");
        var refreshes = 0;
        ((IWidgetSet)set).onRefresh += () => refreshes++;
        go.SetActive(true);
        // Refreshes caused by activation are not counted, so only those caused by Set remain.
        refreshes = 0;

        Assert.True(((IField)display).Set(ReflectionExplorer.Build(hero.items)));
        Assert.False(((IField)display).Set(ReflectionExplorer.Build(hero.items)));
        // A second point over the same list counts as no change, so there is just one refresh.
        Assert.Equal(1, refreshes);
        Assert.Equal(hero.items, display.root.Get());
    }

    [Fact]
    public void ASlotBarBuildsFilledAndEmptySlotsFromItsSize()
    {
        var go = new GameObject("Slots", typeof(RectTransform));
        go.SetActive(false);
        var slots = go.AddComponent<IntSlotBarDisplay>();
        slots.sizeSource = Binding("maxHp");
        slots.filledSlotPrefab = (RectTransform)new GameObject("Full", typeof(RectTransform)).transform;
        slots.emptySlotPrefab = (RectTransform)new GameObject("Empty", typeof(RectTransform)).transform;
        go.SetActive(true);
        hero.maxHp = 3;
        DataBinder.I.Signal(hero, "maxHp");
        // maxHp is 3 after the signal above, so Set(2) asks for two filled slots and one empty
        // slot.
        slots.Set(2);
        // The slots are expected to exist only after this frame runs.
        EngineHost.Frame();

        // Each slot is a prefab copy named with the (Clone) suffix, filled slots first.
        Assert.Equal(new[] { "Full(Clone)", "Full(Clone)", "Empty(Clone)" }, go.transform.Cast<Transform>().Select(t => t.name));
    }
}
