/*
 * Manages a set of boolean toggle controls addressed by index. In STATIC mode the controls come
 * from a serialized list. In POOLED mode they are taken from an object pool built from a prefab,
 * tracked by two inverse dictionaries, and their state lives in the binding. Apply and Force hand
 * a change to the live widget when one exists, and that widget's onApply and onForce callbacks
 * come back through OnWidgetApply and OnWidgetForce. Without a live widget the change goes to
 * ProcessOnApply and ForceInternal directly. ForceInternal stores the state, notifies onForce
 * listeners and raises the change and selection events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Pool;
using UnityEngine.Serialization;

namespace RaltaRix.Lugh
{
	public class ToggleSet : MonoBehaviour, IGuiComponent, IWidgetSet, IControlSet<bool>
	{
		[Serializable]
		public class ChangeEvent : UnityEvent<int, bool> { }
		[Serializable]
		public class SelectionEvent : UnityEvent<int> { }
		
		public enum Source
		{
			STATIC,
			POOLED
		}
		/// <summary>
		/// STATIC reads and writes the serialized _toggles list; POOLED creates widgets on request
		/// and reads state from the binding.
		/// </summary>
		public Source source;
		
		[Hidden("source==POOLED"), SerializeField    ] private IBoolControlProxy.IList _toggles;
		public IReadOnlyList<IControl<bool>> toggles => _toggles;
		
		/// <summary>
		/// Only meaningful in POOLED mode, where Size reads this prefab.
		/// </summary>
		[Hidden("source==STATIC"), SerializeField] private IBoolControlProxy _prefab;
		public IControl<bool> prefab => _prefab.value;
		
		[FormerlySerializedAs("_state"), SerializeField] private IBoolSetBindingProxy _binding;
		/// <summary>
		/// In POOLED mode Get reads state from this binding directly, so POOLED mode needs it
		/// assigned.
		/// </summary>
		private ISetBinding<bool> binding => _binding.value;
		
		[Space]
		public ChangeEvent onChange;
		public SelectionEvent onSelection, onDeselection;

		private void OnEnable()
		{
			Init();
		}

		private bool initialized;
		/// <summary>
		/// The initialized flag makes the subscriptions run only when RunOnce on it reports true.
		/// Only the static list is walked here; pooled widgets get their handlers in Request.
		/// </summary>
		public void Init()
		{
			if(!initialized.RunOnce())
				return;
			
			toggles.ForEach(c => {
				c.onApply += OnWidgetApply;
			});
			toggles.ForEach(c => {
				c.onForce += OnWidgetForce;
			});
		}
		
		private bool TryFindActiveWidget(int index, out IControl<bool> widget)
		{
			widget = null;
			return widgetByIdx != null && widgetByIdx.TryGetValue(index, out widget);
		}

		private IControl<bool> FindActiveWidget(int index)
		{
			return widgetByIdx == null || !widgetByIdx.TryGetValue(index, out var widget) ?
				null : widget; 
		} 
		
		private bool TryFindActiveIndex(IControl<bool> widget, out int index)
		{
			index = -1;
			return idxByWidget != null && idxByWidget.TryGetValue(widget, out index);
		}
		
		private int FindIndex(IControl<bool> widget)
		{
			return idxByWidget == null || !idxByWidget.TryGetValue(widget, out var idx) ?
				-1 : idx; 
		}

		/// <summary>
		/// Reuses the widget already mapped to index. Otherwise it lazily creates the maps and the
		/// pool (default capacity 10, max 10000), takes an instance and records it in both maps so
		/// lookups work in either direction.
		/// </summary>
		private IControl<bool> GetPooledWidget(int index)
		{
			if(TryFindActiveWidget(index, out var widget)) return widget;
			widgetByIdx ??= new Dictionary<int, IControl<bool>>();
			idxByWidget ??= new Dictionary<IControl<bool>, int>();
			widgetsPool ??= new ObjectPool<GameObject>(
				() => Instantiate(prefab.gameObject), null, null, null, true, 10, 10000);
			widget = widgetsPool.Get().GetComponent<IControl<bool>>();
			widgetByIdx.Add(index, widget);
			idxByWidget.Add(widget, index);
			return widget;
		}
		
		/// <summary>
		/// widgetByIdx and idxByWidget are inverse maps of the pooled widgets currently checked
		/// out, and both stay null until the first pooled request.
		/// </summary>
		private ObjectPool<GameObject> widgetsPool;
		private Dictionary<int, IControl<bool>> widgetByIdx;
		private Dictionary<IControl<bool>, int> idxByWidget;
		
		/// <summary>
		/// This does nothing for an index with no live pooled widget, so in STATIC mode, where the
		/// maps stay null, it returns at once.
		/// </summary>
		private void ReleasePooledWidget(int index)
		{
			if(!TryFindActiveWidget(index, out var widget)) return;
			widgetByIdx.Remove(index);
			idxByWidget.Remove(widget);
			widgetsPool.Release(widget.gameObject);
		}
		
		int IWidgetSet.count 
			=> source switch {
				   Source.STATIC => toggles.Count,
				   Source.POOLED => binding?.count ?? 0,
				   _             => throw new ArgumentOutOfRangeException()
			   };

		public Action onRefresh { get; set; }
		
		/// <summary>
		/// STATIC returns the serialized toggle at index; POOLED reuses or takes a pooled widget
		/// for it.
		/// </summary>
		public RectTransform Request(int index, Transform parent = null, bool preview = false)
		{
			IControl<bool> widget = source switch {
				Source.STATIC => toggles[index],
				Source.POOLED => GetPooledWidget(index),
				_             => throw new ArgumentOutOfRangeException()
			};
			
			widget.gameObject.SetActive(true);
			
			// Binding is set up before the handlers are attached, so changes made during setup do
			// not raise change events. Handlers attached by Init are replaced, not added twice.
			binding?.Setup(index, widget.gameObject);
			widget.onApply -= OnWidgetApply;
			widget.onApply += OnWidgetApply;
			widget.onForce -= OnWidgetForce;
			widget.onForce += OnWidgetForce;

			return (RectTransform) widget.gameObject.transform;
		}
		
		/// <summary>
		/// The lookup never creates a widget, so a POOLED index with no live widget returns early.
		/// Handlers are detached before pooling so an inactive instance raises nothing into this
		/// set.
		/// </summary>
		public void Release(int index)
		{
			if((source switch {
				   Source.STATIC => toggles[index],
				   Source.POOLED => FindActiveWidget(index),
				   _             => throw new ArgumentOutOfRangeException()
			   }) is not {} widget) return;
			
			widget.gameObject.SetActive(false);
			widget.onApply -= OnWidgetApply;
			widget.onForce -= OnWidgetForce;
			
			ReleasePooledWidget(index);
		}
		
		/// <summary>
		/// STATIC measures the actual toggle at index.
		/// </summary>
		public Vector2 Size(int index) => source == Source.STATIC
			? ((RectTransform) toggles[index].gameObject.transform).rect.size
			: ((RectTransform) prefab.gameObject.transform).rect.size;

		public int count => source switch {
								Source.STATIC => toggles.Count,
								Source.POOLED => binding?.count ?? 0,
								_             => throw new ArgumentOutOfRangeException()
							};
		public bool this[int index]                  => Get(index);
		/// <summary>
		/// Returns the first true index scanning from 0, or -1 when none is set or count is 0. For
		/// example, states [false, true, true] give 1.
		/// </summary>
		public int Selection()
		{
			for(int i = 0; i < count; i++)
				if(Get(i))
					return i;
			return -1;
		}

		/// <summary>
		/// Clears results first, then appends every true index in ascending order.
		/// </summary>
		public void Selection(IList<int> results)
		{
			results.Clear();
			for(int i = 0; i < count; i++)
				if(Get(i))
					results.Add(i);
		}
		
		/// <summary>
		/// Values equal to the current state are ignored. With no live widget, ProcessOnApply may
		/// change value through ref, and only a true result goes on to force the final value.
		/// </summary>
		public void Apply(int index, bool value)
		{
			if(Get(index) == value) return;
			if(TryFind(index, out var widget))
				widget.Try(value);
			else if(ApplyInternal(index, ref value)) 
				Force(index, value);
		}

		private bool ApplyInternal(int index, ref bool value)
		{
			return this.ProcessOnApply(index, ref value);
		}

		/// <summary>
		/// This uses the same equality short-circuit as Apply. A live widget is set through its
		/// display Set; otherwise the change is stored and announced directly.
		/// </summary>
		public void Force(int index, bool value)
		{
			if(Get(index) == value) return;
			if(TryFind(index, out var widget))
				widget.Set(value);
			else ForceInternal(index, value);
		}
		
		/// <summary>
		/// The order is binding storage, then onForce listeners, then onChange, then onSelection
		/// for true or onDeselection for false.
		/// </summary>
		private void ForceInternal(int index, bool value)
		{
			binding?.Set(index, value);
			this.ProcessOnForce(index, value);
			onChange?.Invoke(index, value);
			(value ? onSelection : onDeselection).Invoke(index);
		}

		public void Select(int index)
		{
			Apply(index, true);
		}

		public void Deselect(int index)
		{
			Apply(index, false);
		}

		/// <summary>
		/// POOLED reads the binding, so it answers for indices that have no live widget.
		/// </summary>
		public bool Get(int index)
		{
			return source switch {
				Source.STATIC => toggles[index].value,
				Source.POOLED => binding.Get(index),
				_             => throw new ArgumentOutOfRangeException()
			};
		}

		public Action<IndexPayload<bool>> onApply { get; set; }
		public Action<IndexPayload<bool>> onForce { get; set; }

		/// <summary>
		/// STATIC uses the list position; POOLED uses the reverse map, so only widgets currently
		/// checked out of the pool are found.
		/// </summary>
		private bool TryFind(IControl<bool> control, out int index)
		{
			return source switch {
				       Source.STATIC => (index = toggles.IndexOf(control)) != -1,
				       Source.POOLED => TryFindActiveIndex(control, out index),
				       _             => throw new ArgumentOutOfRangeException()
			       };

		}
		
		/// <summary>
		/// In STATIC mode success only means the list slot is non-null.
		/// </summary>
		private bool TryFind(int index, out IControl<bool> control) 
		{
			return  source switch {
						Source.STATIC => (control = toggles[index]) != null,
						Source.POOLED => TryFindActiveWidget(index, out control),
						_             => throw new ArgumentOutOfRangeException()
					};

		}

		/// <summary>
		/// Set-level apply handling may rewrite payload.result in place through ref, so the widget
		/// sees the altered value. Payloads from controls outside this set are ignored.
		/// </summary>
		private void OnWidgetApply(ValuePayload<bool> payload)
		{
			if(TryFind(payload.control, out var index))
				ApplyInternal(index, ref payload.result);
		}

		/// <summary>
		/// Forces raised by a widget reach the binding and events without the equality check that
		/// Force applies.
		/// </summary>
		private void OnWidgetForce(ValuePayload<bool> payload)
		{
			if(TryFind(payload.control, out var index))
				ForceInternal(index, payload.result);
		}

		DataPoint IWidgetSet.this[int index] => throw new NotSupportedException();

		public Action<int, RectTransform> onRequest { get; set; }
		public Action<int, RectTransform> onRelease { get; set; }
	}
}
