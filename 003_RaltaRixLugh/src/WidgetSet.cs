/*
 * Shows data items as RectTransform widgets, taken from a serialized list (STATIC) or instantiated
 * from a prefab into an object pool (POOLED). RefreshData rebuilds idxMap for array data or keyMap
 * for dictionary data from itemBinding, then sorts and filters them with the optional dataFilter,
 * so widget i shows item idxMap[i] or keyMap[i]. Request binds a widget to its item through
 * DataBinder and raises onRequest. Release frees those bindings, raises onRelease, deactivates the
 * widget and returns pooled ones. Refresh rebuilds the maps, then rebinds, releases or clears the
 * live widgets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Pool;

namespace RaltaRix.Lugh
{
	public class WidgetSet : MonoBehaviour, IGuiComponent, IWidgetSet
	{
		public enum Source
		{
			STATIC,
			POOLED
		}
		public Source source;
		
		[SerializeField] private List<RectTransform> _toggles;
		public RectTransform prefab;
		public DataBinding itemBinding;
		
		[SerializeField] private IDataFilterProxy _dataFilter;

		public Action<int, RectTransform> onRequest { get; set; }
		public Action<int, RectTransform> onRelease { get; set; }

		public Action onRefresh { get; set; }
		
		public IReadOnlyList<RectTransform> toggles => _toggles;
		public IDataFilter dataFilter			   => _dataFilter.value;

		
		/// <summary>
		/// idxMap and keyMap translate a display index into the data index or key after sorting and
		/// filtering. idxCache holds the indices that were live before a refresh.
		/// </summary>
		private readonly List<int> idxMap = new();
		private readonly List<string> keyMap = new();
		private readonly List<int> idxCache = new();
		private readonly List<Transform> parentsCache = new();

		/// <summary>
		/// Returns INVALID when no binding is set or index is past both maps. For example, with
		/// array data filtered to idxMap [2, 5], index 1 yields itemBinding[5] and index 2 yields
		/// INVALID.
		/// </summary>
		private DataPoint ItemData(int index)
		{
			if(!itemBinding.isSet || index >= Mathf.Max(idxMap.Count, keyMap.Count))
				return DataPoint.INVALID;
			return itemBinding.point.isArray ?
				itemBinding[idxMap[index]] :
				itemBinding[keyMap[index]];
		}

		/// <summary>
		/// Counts items after filtering; with no valid bound point it falls back to the static list
		/// length.
		/// </summary>
		private int ItemCount()
		{
			return itemBinding.point.isValid ? 
				itemBinding.point.isArray ?
					idxMap.Count :
					keyMap.Count :
				toggles.Count;
		}
		
		/// <summary>
		/// This is the raw item count before filtering. For example, 5 toggles and 8 items give 5
		/// in STATIC and 8 in POOLED; POOLED with no valid point gives 0.
		/// </summary>
		private int baseCount =>
			source switch {
				Source.STATIC => itemBinding.point.isValid ? Mathf.Min(toggles.Count, itemBinding.Count()) : toggles.Count,
				Source.POOLED => itemBinding.point.isValid ? itemBinding.Count() : 0,
				_             => throw new ArgumentOutOfRangeException()
			};
		
		public void ClearAndRefresh()
		{
			Refresh(true);
		}
		
		/// <summary>
		/// Live indices are snapshotted before RefreshData changes the maps. With forceClear every
		/// pooled widget is released and the pool is cleared, though STATIC has none, so nothing is
		/// released there. Otherwise pooled widgets now past ItemCount are released and the rest
		/// are rebound.
		/// </summary>
		public void Refresh(bool forceClear)
		{
			switch(source)
			{
				case Source.STATIC:
					idxCache.Clear();
					for(int i = 0; i < toggles.Count; i++)
						idxCache.Add(i);
					parentsCache.ForceFill(toggles.Select(w => w.parent));
					break;
				case Source.POOLED:
					idxCache.ForceFill(widgetByIdx.Keys);
					parentsCache.ForceFill(widgetByIdx.Values.Select(w => w.parent));
					break;
			}
			
			RefreshData();
			
			if(forceClear)
				ReleaseAll();
			else
				foreach(var idx in idxCache)
				{
					if(source == Source.POOLED && idx >= ItemCount())
						Release(idx);
					else
						Refresh(idx);
				}

			if(source == Source.STATIC)
				toggles.ForEach((t, i) => {
					t.GetComponent<FieldMap>()?.SetAll(ItemData(i));
				});
			
			onRefresh?.Invoke();
		}

		/// <summary>
		/// Only the first baseCount entries are candidates, and they are sorted before filtering;
		/// only the index and key lists change, never the data. For example, with 3 toggles and 10
		/// array items, only items 0 to 2 are considered.
		/// </summary>
		private void RefreshData()
		{
			idxMap.Clear();
			keyMap.Clear();
			if(itemBinding.point.isArray)
				for(int i = 0; i < baseCount; i++)
					idxMap.Add(i);
			if(itemBinding.point.isDictionary)
				for(int i = 0; i < baseCount; i++)
					keyMap.Add(itemBinding.point.Keys().ElementAt(i));
			if(dataFilter == null) return;
			if(itemBinding.point.isArray)
			{
				if(dataFilter.isSorted)
					idxMap.Sort((a, b) => dataFilter.Compare(itemBinding[a], itemBinding[b]));
				if(dataFilter.isFiltered)
					idxMap.Purge(a => !dataFilter.Filter(itemBinding[a]));
			}
			if(itemBinding.point.isDictionary)
			{
				if(dataFilter.isSorted)
					keyMap.Sort((a, b) => dataFilter.Compare(itemBinding[a], itemBinding[b]));
				if(dataFilter.isFiltered)
					keyMap.Purge(a => !dataFilter.Filter(itemBinding[a]));
			}
		}
		
		/// <summary>
		/// Init builds the maps first so ItemData has data to read for the static bindings.
		/// Refresh(true) then rebuilds them and fills each static FieldMap.
		/// </summary>
		private void OnEnable()
		{
			Init();
			if(source == Source.STATIC)
			{
				toggles.ForEach((t, i) => {
					DataBinder.I.Bind(t, ItemData(i));
				});
				toggles.ForEach((t, i) => {
					onRequest?.Invoke(i, t);
				});
			}
			Refresh(true);
		}
		
		/// <summary>
		/// Static widgets are freed and announced through onRelease, while pooled ones are only
		/// freed from DataBinder and stay mapped.
		/// </summary>
		private void OnDisable()
		{
			switch(source)
			{
				case Source.STATIC:
					if(itemBinding.isSet)
						toggles.ForEach(t => {
							DataBinder.I.Free(t);
						});
					toggles.ForEach((t, i) => {
						onRelease?.Invoke(i, t);
					});
					break;
				case Source.POOLED:
					widgetByIdx.Values.ForEach(t => {
						DataBinder.I.Free(t);
					});
					break;
			}
		}

		
		private bool initialized;
		/// <summary>
		/// The count getter also calls this, so the maps exist before first use even if OnEnable
		/// has not run.
		/// </summary>
		public void Init()
		{
			if(!initialized.RunOnce())
				return;
			RefreshData();
		}
		
		
		private bool TryFindActiveWidget(int index, out RectTransform widget)
		{
			widget = null;
			return widgetByIdx != null && widgetByIdx.TryGetValue(index, out widget);
		}

		private RectTransform FindActiveWidget(int index)
		{
			return widgetByIdx == null || !widgetByIdx.TryGetValue(index, out var widget) ?
				null : widget; 
		}
		
		/// <summary>
		/// isNew tells Request whether the widget still needs parenting, activation and binding.
		/// Instances the pool discards are destroyed.
		/// </summary>
		private (RectTransform rect, bool isNew) GetPooledWidget(int index)
		{
			if(TryFindActiveWidget(index, out var widget)) return (widget, false);
			widgetsPool ??= new ObjectPool<GameObject>(
				BuildInstance, null, null, x => Destroy(x.gameObject), true, 10, 10000);
			widget = widgetsPool.Get().GetComponent<RectTransform>();
			widgetByIdx.Add(index, widget);
			RenameWidget(widget, index);
			return (widget, true);
		}

		GameObject BuildInstance() => Instantiate(prefab.gameObject);

		void RenameWidget(RectTransform widget, int index)
		{
		}
		
		private ObjectPool<GameObject> widgetsPool;
		private readonly Dictionary<int, RectTransform> widgetByIdx = new ();
		
		private void ReleasePooledWidget(int index)
		{
			if(!TryFindActiveWidget(index, out var widget)) return;
			widgetByIdx.Remove(index);
			widgetsPool.Release(widget.gameObject);
		}
		
		/// <summary>
		/// A copy of the keys is iterated because Release removes entries from widgetByIdx.
		/// Clearing the pool then destroys the released instances.
		/// </summary>
		private void ReleaseAll()
		{
			foreach(var idx in widgetByIdx.Keys.ToList())
                Release(idx);
			widgetsPool?.Clear();
		}

		int IWidgetSet.count
		{
			get
			{
				Init();
				return ItemCount();
			}
		}

		/// <summary>
		/// STATIC without a binding describes the widget itself as data.
		/// </summary>
		public DataPoint this[int index] =>
			source switch {
				Source.STATIC => itemBinding.isSet ? ItemData(index) : DataPoint.Build(toggles[index]),
				Source.POOLED => ItemData(index),
				_             => throw new ArgumentOutOfRangeException()
			};

		public RectTransform Request(int index, Transform parent = null, bool preview = false)
		{
			// Indexes past the end are clamped to the last item. With no items there is no widget.
			index = source switch {
				Source.STATIC => Mathf.Min(index, toggles.Count - 1),
				Source.POOLED => Mathf.Min(index, ItemCount() - 1),
				_             => throw new ArgumentOutOfRangeException()
			};
			// For example, with 4 items a request for 9 serves index 3; with none the clamp gives
			// -1 and returns null.
			if(index < 0) return null;
			// A static view released before is brought back like a new one.
			var (widget, isNew) = source switch {
				Source.STATIC => (toggles[index], !toggles[index].gameObject.activeSelf),
				Source.POOLED => GetPooledWidget(index),
				_             => throw new ArgumentOutOfRangeException()
			};
			
			// DontSave keeps preview instances from being saved with the scene.
			if(preview) 
				widget.gameObject.hideFlags = HideFlags.DontSave;
			
			// Widgets already live are returned without being rebound; Refresh does the
			// rebinding.
			if(isNew)
			{
				if(parent != null) widget.transform.SetParent(parent, false);
				widget.gameObject.SetActive(true);
				if(itemBinding.isSet)
					DataBinder.I.Bind(widget, ItemData(index));
				onRequest?.Invoke(index, widget);
			}
			return (RectTransform) widget.gameObject.transform;
		}
		
		

		/// <summary>
		/// In STATIC mode the widget stays in the list and is only deactivated, because
		/// ReleasePooledWidget finds no map entry for it.
		/// </summary>
		public void Release(int index)
		{
			var widget = source switch {
				Source.STATIC => toggles[index],
				Source.POOLED => FindActiveWidget(index),
				_             => throw new ArgumentOutOfRangeException()
			};
			if(widget == null) return;
			var data = DataPoint.Build(widget);
			if(itemBinding.isSet)
				data.Keys().ForEach(k => DataBinder.I.Free(data[k]));
			onRelease?.Invoke(index, widget);
			widget.gameObject.SetActive(false);
			ReleasePooledWidget(index);
		}
		
		/// <summary>
		/// Old bindings are freed before the widget is bound to the item now at index, which may
		/// differ after sorting or filtering.
		/// </summary>
		public void Refresh(int index)
		{
			var widget = source switch {
				Source.STATIC => toggles[index],
				Source.POOLED => FindActiveWidget(index),
				_             => throw new ArgumentOutOfRangeException()
			};
			if(widget == null) return;
			var data = DataPoint.Build(widget);
			if(itemBinding.isSet)
				data.Keys().ForEach(k => DataBinder.I.Free(data[k]));
			if(itemBinding.isSet)
				DataBinder.I.Bind(widget, ItemData(index));
		}

		/// <summary>
		/// POOLED asks an IDynamicSizeWidget on the prefab to size the item's data, falling back to
		/// the prefab rect.
		/// </summary>
		public Vector2 Size(int index) =>
			source switch {
				Source.STATIC => toggles[index].rect.size,
				Source.POOLED => prefab.GetComponentInChildren<IDynamicSizeWidget>() is {} dw ?
					dw.PrecomputeSize(ItemData(index)) :
                    ((RectTransform) prefab.gameObject.transform).rect.size,
				_             => Vector2.zero
			};
	}
}
