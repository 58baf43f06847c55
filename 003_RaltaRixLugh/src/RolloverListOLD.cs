/*
 * Shows one item at a time inside viewport and steps through the items with Previous and Next. The
 * items come from the items list or from a widget set, depending on source. Awake hides the listed
 * items and shows defaultIndex; each later change hides the current item, then reparents and shows
 * the newly selected one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace RaltaRix.Lugh
{
    public class RolloverListOLD : MonoBehaviour {
	    public RectTransform viewport;
	    [Space]
	    public LughItemSource source;
	    public List<RectTransform> items;
	    [FormerlySerializedAs("_provider")]
	    [SerializeField]
	    IWidgetSetProxy _widgetSet;
	    public int defaultIndex;

	    public IWidgetSet widgetSet {
			get => _widgetSet.value;
		    set => _widgetSet.value = value;
	    }
	    
	    
	    
	    bool initialized;
	    
	    void Awake()
	    {
		    if (source == LughItemSource.OBJECTS) {
			    items.ForEach(rt => rt.gameObject.SetActive(false));
		    }
		    Setup(defaultIndex);
	    }
	    
	    int _selected = -1;
	    
	    public int selected {
		    get => _selected;
		    set => SetSelected(value);
	    }

	    public void Setup(int selected) {
		    // Setup stores the index without clamping, unlike the selected setter.
		    _selected = selected;
		    UpdateVisual(true);
	    }

	    void SetSelected(int index) {
		    // Clamping stops Previous and Next at the ends instead of wrapping: Previous at index
		    // 0 leaves the selection unchanged, so nothing is redrawn.
		    if (!Watcher.HasChanged(ref _selected, Mathf.Clamp(index, 0, count-1))) {
			    return;
		    }
		    UpdateVisual(false);
	    }
	    
	    RectTransform current;

	    void UpdateVisual(bool instant) {
		    if (current != null) {
			    SetVisibility(current, false, instant);
		    }
		    // An index past the end leaves nothing shown once the old item is hidden.
		    if (selected >= count) {
			    return;
		    }
		    current = GetItem(selected);
		    if (current != null) {
			    current.SetParent(viewport);
			    SetVisibility(current, true, instant);
		    }
	    }

	    public void Previous() {
		    selected--;
	    }

	    public void Next() {
		    selected++;
	    }
	
	    void SetVisibility(RectTransform widget, bool state, bool instant) {
		    if (state) {
			    widget.gameObject.SetActive(true);
		    }
		    else {
			    widget.gameObject.SetActive(false);
		    }
	    }

	    /// <summary>
	    /// An unknown source throws, both here and in GetItem.
	    /// </summary>
	    int count => source switch {
		    LughItemSource.OBJECTS => items.Count,
		    LughItemSource.PROVIDER => widgetSet.count,
		    _ => throw new ArgumentOutOfRangeException()
	    };

	    RectTransform GetItem(int index) {
		    var widget = source switch {
			    LughItemSource.OBJECTS => items[index],
			    LughItemSource.PROVIDER => widgetSet.Request(index),
			    _ => throw new ArgumentOutOfRangeException()
		    };
		    return widget;
	    }
    }
}
