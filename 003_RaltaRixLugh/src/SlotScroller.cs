/*
 * Shows a window of consecutive items, one per slot, out of a longer list taken from items or a
 * widget set; at, in 0..1, chooses where the window starts. Scroll events move at, and navigation
 * off the first or last slot moves the window by one item and selects the widget that scrolled in.
 * UpdateDisplay keeps displayed and widgets in step with the window, releasing items that leave
 * and requesting items that enter. It then fits each widget to its slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace RaltaRix.Lugh
{
	public class SlotScroller : MonoBehaviour, ILughEventHandler<LughScrollEvent>, ILughEventHandler<LughNavEvent> {
		public float scrollSpeed = 0.1f;
		public MultiTag autoScrollContexts = new MultiTag();
		public LughNavDirection scrollNegativeDir = LughNavDirection.UP;
		public LughNavDirection scrollPositiveDir = LughNavDirection.DOWN;
		
		public List<RectTransform> slots;
		readonly List<int> displayed = new List<int>();
		readonly Dictionary<int, RectTransform> widgets = new Dictionary<int, RectTransform>();
		
		[Space]
		public LughItemSource source;
		[FormerlySerializedAs("_provider")] 
		[SerializeField]
		IWidgetSetProxy _widgetSet;
		public List<RectTransform> items;


		[Header("Debug")]
		[Range(0,1)]
		[SerializeField] float _at;
		
		public IWidgetSet widgetSet {
			get => _widgetSet.value;
			set => _widgetSet.value = value;
		}
		
		public float at {
			get => _at;
			set => UDP.Set(ref _at, Mathf.Clamp01(value), () => {
				UpdateDisplay(at);
			});
		}

		public bool Prev(ILughEventSystem system) {
			var oldAt = at;
			// ComputeSlotSize moves at by exactly one item. At either end the setter's clamp
			// leaves at unchanged, so false is returned and nothing is selected.
			at -= ComputeSlotSize();
			if (oldAt != at) {
				system.Select(null, widgets[ComputeOffset(at)].gameObject, true);
			}
			return oldAt != at;
		}

		public bool Next(ILughEventSystem system) {
			var oldAt = at;
			at += ComputeSlotSize();
			if (oldAt != at) {
				// Selects the widget now in the last slot, the one that has just scrolled in.
				system.Select(null, widgets[ComputeOffset(at) + slots.Count - 1].gameObject, true);
			}
			return oldAt != at;
		}

		void OnEnable() {
			// Show adds to widgets, which throws on a key already present, so both collections are
			// cleared before the forced pass shows every visible index again.
			widgets.Clear();
			displayed.Clear();
			UpdateDisplay(at, true);
		}

		private int ComputeOffset(float at)
		{
			// With 10 items and 4 slots, at 0.5 gives floor(0.5 × 6) = 3, so items 3 to 6 are
			// shown. Fewer items than slots gives offset 0.
			return Mathf.Max(0, Mathf.FloorToInt(at * (count - slots.Count)));
		}

		private float ComputePosition() {
			return (float)displayed.Min() / (count - slots.Count);
		}

		private float ComputeSlotSize() {
			return 1f / (count - slots.Count);
		}

		void UpdateDisplay(float at, bool force = false) {
			var offset = ComputeOffset(at);
			LughSystem.SignalFocusRefresh();
			for (int i = 0; i < count; i++) {
				if (i < offset || i >= offset + slots.Count) {
					// A forced pass hides every index outside the window, not just the ones shown
					// before.
					if (force || displayed.Contains(i)) {
						Hide(i);
					}
				}
				if (i >= offset && i < offset + slots.Count) {
					if (force || !displayed.Contains(i)) {
						Show(i);
					}
				}
			}
			for (int i = 0; i < slots.Count; i++) {
				if (widgets.TryGetValue(offset + i, out var widget)) {
					widget.Fill(slots[i]);
				}
			}
		}

		void Hide(int index)
		{
			displayed.Remove(index);
			widgets.Remove(index);
			ReleaseItem(index);
		}

		void Show(int index)
		{
			var widget = GetItem(index);
			widgets.Add(index, widget);
			displayed.Add(index);
		}

		int count => source switch {
		    LughItemSource.OBJECTS => items?.Count ?? 0,
		    LughItemSource.PROVIDER => widgetSet?.count ?? 0,
		    _ => throw new ArgumentOutOfRangeException()
	    };

	    RectTransform GetItem(int index) {
		    var widget = source switch {
			    LughItemSource.OBJECTS => items[index],
			    LughItemSource.PROVIDER => widgetSet.Request(index),
			    _ => throw new ArgumentOutOfRangeException()
		    };
		    widget.gameObject.SetActive(true);
		    return widget;
	    }

	    void ReleaseItem(int index) {
		    switch (source) {
			    case LughItemSource.OBJECTS:
				    items[index].gameObject.SetActive(false);
				    break;
			    case LughItemSource.PROVIDER:
				    widgetSet.Release(index);
				    break;
			    default:
				    throw new ArgumentOutOfRangeException();
		    }
	    }

	    public bool Handle(LughScrollEvent eventData) {
		    // The step here is scaled by the total item count rather than by ComputeSlotSize: with
		    // 10 items, scrollSpeed 0.1 and delta.y 1, at drops by 0.01.
		    var slotSize = 1f / Mathf.Max(1, count);
		    var delta = eventData.delta.y * scrollSpeed * slotSize;
		    var target = Mathf.Clamp01(at - delta);
		    at = target;
		    return true;
	    }

	    public bool Handle(LughNavEvent eventData) {
		    if (!autoScrollContexts.Intersects(eventData.system.activeScheme)) {
			    return false;
		    }
		    if (eventData.system.selection == null) {
			    return false;
		    }
		    if (eventData.dir == scrollNegativeDir) {
			    // Only navigation that would leave the first or last slot scrolls; any other move
			    // returns false.
			    if (eventData.system.selection.IsChildOf(slots[0].gameObject)) {
				    return Prev(eventData.system);
			    }
		    }
		    if (eventData.dir == scrollPositiveDir) {
			    if (eventData.system.selection.IsChildOf(slots[^1].gameObject)) {
				    return Next(eventData.system);
			    }
		    }
		    return false;
	    }

	    bool ILughEventHandler<LughScrollEvent>.enabled => enabled;

	    bool ILughEventHandler<LughNavEvent>.enabled => enabled;
    }
}
