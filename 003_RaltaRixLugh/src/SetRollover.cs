/*
 * An integer selector that shows the widget for the selected index inside viewport and can be kept
 * in sync with a DataBinding. Each selection goes through SetInternal, which clamps to the widget
 * set, writes to the data source, signals the DataBinder and swaps the visible widget.
 * Sub-controls are locked through MultiLock handles while the control is not interactable. These
 * handles are taken in OnEnable and Refresh and released in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
	public class SetRollover : MonoBehaviour, IControl<int> {
		static readonly ProfilerMarker profileA = new ProfilerMarker("AAAAAAAAAAAAAAAAAAAAA");
		static readonly ProfilerMarker profileB = new ProfilerMarker("BBBBBBBBBBBBBBBBBBBBB");
		static readonly ProfilerMarker profileC = new ProfilerMarker("CCCCCCCCCCCCCCCCCCCCC");
		[SerializeField]
		IWidgetSetProxy _widgetSet;
		public IWidgetSet widgetSet {
			get => _widgetSet.value;
			set => _widgetSet.value = value;
		}

		/// <summary>
		/// Holds the lock handle for each sub-control between SetInteractable calls.
		/// </summary>
		readonly Dictionary<ILughInteractable, MultiLock.Handle> handles = new Dictionary<ILughInteractable, MultiLock.Handle>();
		[SerializeField] bool _interactable = true;
		public bool interactable
		{
			get => _interactable;
			set => SetInteractable(value);
		}

		void SetInteractable(bool state) {
			_interactable = state;
			control.interactableSelf = state;
			foreach (var sc in subControls) {
				var handle = sc.interactionLock.Reacquire(handles.ForceGet(sc));
				handles[sc] = handle;
				// The handle is active, locking the sub-control, only while the control is not
				// interactable.
				handle.active = !state;
			}
		}

		public RectTransform viewport;
		public int defaultValue;
		public bool loop;
		[Space]
		public DataBinding dataSource;
		[Space] 
		public LughControl control;
		public ILughInteractableProxy.IList subControls;
	    
	    bool initialized;

		void OnEnable() {
			// A bound value takes precedence over defaultValue.
			if (dataSource.isSet) {
				DataBinder.I.Bind(dataSource, BindUpdate);
				SetInternal(dataSource.Get<int>());
			}
			else {
				value = defaultValue;
			}
			Setup(selected);
			// OnDisable released the sub-control locks.
			SetInteractable(_interactable);
			var ws = widgetSet;
			ws.onRefresh += Refresh;
		}

		void BindUpdate(EndPoint endPoint)
		{
			// SetInternal returns early when the clamped index is unchanged, so a value the
			// control already holds is not written back to the source.
			SetInternal(endPoint.source.Get<int>());
		}

		void OnDisable() {
			if (dataSource.isSet) {
				DataBinder.I.Free(dataSource, BindUpdate);
			}
			var ws = widgetSet;
			ws.onRefresh -= Refresh;
			handles.Values.ForEach(h => h.Release());
			handles.Clear();
		}

		void Refresh()
		{
			Setup(selected);
			// Sub-controls stay locked while the control is not interactable.
			SetInteractable(_interactable);
		}

		int _selected = -1;
		
		public int selected {
			get => _selected;
			set => SetInternal(value);
		}

		public void Setup(int selected) {
			_selected = selected;
			// Releases every widget except the selected one before showing it.
			for (int i = 0; i < widgetSet.count; i++) {
				if (i != selected) {
					widgetSet.Release(i);
				}
			}
			UpdateVisual(0, true);
		}

		void SetInternal(int index) {
			var oldVal = selected;
			// Clamps to 0..count-1; for example, 7 with 5 widgets becomes 4.
			if (!Watcher.HasChanged(ref _selected, Mathf.Clamp(index, 0, widgetSet.count-1))) {
				return;
			}
			using (profileA.Auto()) {
				if (dataSource.isSet) {
					dataSource.point.Set(value);
				}
			}
			using (profileB.Auto()) {
				DataBinder.I.Signal(FieldMapExplorer.Build(this));
			}
			using (profileC.Auto()) {
				UpdateVisual(oldVal, false);
			}
		}

		RectTransform current;

		void UpdateVisual(int oldIndex, bool instant) {
			if (current != null) {
				widgetSet.Release(oldIndex);
			}
			current = widgetSet.Request(selected);
			if (current != null) {
				// Passing false to SetParent keeps the widget's local values rather than its world
				// position, before Fill fits it to viewport.
				current.SetParent(viewport, false);
				current.Fill(viewport);
				SetVisibility(current, true, instant);
			}
		}

		public void Previous() {
			// With loop set, stepping back from 0 asks for int.MaxValue, which the clamp in
			// SetInternal turns into the last index, e.g. 4 of 5. Without loop, the clamp holds
			// both ends.
			selected = loop && selected == 0 ? int.MaxValue : selected - 1;
		}

		public void Next() {
			selected = loop && selected >= widgetSet.count - 1 ? 0 : selected + 1;
		}
	
		void SetVisibility(RectTransform widget, bool state, bool instant) {
			if (state) {
				widget.gameObject.SetActive(true);
			}
			else {
				widget.gameObject.SetActive(false);
			}
		}

		public bool Set(int value) {
			// changed compares the requested value before clamping.
			var changed = selected != value;
			selected = value;
			return changed;
		}

		public int value 
		{
			get => selected;
			private set => SetInternal(value);
		}

		public void Try(int value)
		{
			// Try applies the value directly, with no onApply step.
			Set(value);
		}

		public Action<ValuePayload<int>> onApply { get; set; }
		public Action<ValuePayload<int>> onForce { get; set; }
	}
}
