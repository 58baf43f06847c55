using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.Splines;

using Mathf = UnityEngine.Mathf;
using Unity.Mathematics;
using Object = UnityEngine.Object;


#pragma warning disable CS0108, CS0114, CS0219, CS0414, CS0649



namespace RaltaRix.Lugh {
	/// <summary>
	/// A simple scroller that displays the widgets of a widget set. 
	/// </summary>
	public class LughListScroller : MonoBehaviour, IScroller,
		ILughEventHandler<LughScrollEvent>,
		ILughEventHandler<LughSelectionBroadcast>,
		ILughEventHandler<LughNavEvent> {
		public enum ScrollType { VERTICAL, HORIZONTAL, VERTICAL_GRID, HORIZONTAL_GRID, SPLINE }
		public enum Shape { NONE, SLOPE, CURVE, }
		public enum HAlignment { NONE, STRETCH, LEFT, CENTER, RIGHT }
		public enum VAlignment { NONE, STRETCH, TOP, CENTER, BOTTOM }

		public RectTransform     viewport;
		[FormerlySerializedAs("_provider")] 
		[SerializeField] private IWidgetSetProxy _widgetSet;
		[Range(0, 1), Space, SerializeField] private float _at;
		
		
		
		
		
		
		[Space]
		public ScrollType scrollType;
		[Hidden("scrollType==VERTICAL"), Hidden("scrollType==HORIZONTAL"),
		 Hidden("scrollType==SPLINE" )]
		public Vector2Int cellSize = new Vector2Int(100, 100);
		[Hidden("scrollType!=SPLINE" )]
		public SplineContainer spline;
		[Hidden("scrollType==HORIZONTAL"),    Hidden("scrollType==HORIZONTAL_GRID" ), Hidden("scrollType==SPLINE" ),
		 Label("Alignment")]
		public HAlignment hAlignment = HAlignment.STRETCH;
		[Hidden("scrollType==VERTICAL"),      Hidden("scrollType==VERTICAL_GRID" ), Hidden("scrollType==SPLINE" ),
		 Label("Alignment")]
		public VAlignment vAlignment = VAlignment.STRETCH;
		[Hidden("scrollType!=SPLINE" )]
		public LughItemSpread itemSpread;
		[Hidden(),                                       Hidden("scrollType==SPLINE" )]
		public Shape shape;
		[Hidden("shape==NONE"),                    Hidden("scrollType==SPLINE" ),
		 Range(0f, 1f)]
		public float midpoint = 0.5f;
		[Hidden("shape==NONE"),                    Hidden("scrollType==SPLINE" ),
		 Range(0f, 1f)]
		public float amplitude = 0.1f;
		[Hidden("shape==NONE"),                    Hidden("scrollType==SPLINE" ),
		 Range(-5f, 5f)]
		public float offset;
		[Hidden("shape==NONE"),                    Hidden("scrollType==SPLINE" ),
		 Range(0.0f, 0.5f)]
		public float bias = 0.1f;
		[Space]
		public Margins margins;
		
		public float        spacing;
		[Space, FormerlySerializedAs("scrollSpeed")] 
		public float scrollSpeedMult = 0.1f;
		public MultiTag autoScrollContexts = new MultiTag();
		
		[SerializeField, Space] private ScrollEvent _onScroll;
		[SerializeField] private UnityEvent         _onRefresh;
		
		private float listToViewport;
		private float viewportLength;
		private float normalizedViewportLength;
		private float scrollRange; // portion of the content that's off-screen
		private float scrollSpeedScale;
		
		private readonly List<int>                 displayed = new();
		private readonly List<float>               offsets   = new();
		private readonly List<float>               lengths   = new();
		private readonly Dictionary<int, RectTransform> widgets   = new();
		private readonly List<RectTransform>           widgetsCache = new();
		
		private readonly List<IWeightedWidget> weightDrivers  = new List<IWeightedWidget>();
		private int count => widgetSet?.count ?? 0;

		
		
		
		
		private void Start() {
			ComputeSpread();
			UpdateDisplay(at);
		}
		
		private void OnEnable() {
			var set = widgetSet;
			set.onRefresh += Refresh;
			
			LughSystem.Subscribe<LughSelectionBroadcast>(this);
			
			Refresh();
		}
		
		private void OnDisable() {
			var set = widgetSet;
			set.onRefresh -= Refresh;
			
			LughSystem.UnsubscribeAll(this);
		}
		








		
		bool ILughEventHandler<LughScrollEvent>.enabled        => base.enabled;
		bool ILughEventHandler<LughSelectionBroadcast>.enabled => base.enabled;
		bool ILughEventHandler<LughNavEvent>.enabled           => base.enabled;
		public int   steps { get; private set; }
		public float viewportRatio => !Application.isPlaying || listToViewport <= 0 ? 0.2f : 1f / listToViewport;

		public ScrollEvent onScroll  => _onScroll;
		public UnityEvent  onRefresh => _onRefresh;
		public float       scrollSpeed => scrollSpeedMult * scrollSpeedScale;

		public float at {
			get => _at;
			set => UDP.Set(ref _at, value, () => UpdateDisplay(at));
		}
		
		public void ForceDisplay(int key) {
			float absAt = at * scrollRange;
			if (absAt > offsets[key]                 ) at = offsets[key]                              / scrollRange;
			if (absAt + normalizedViewportLength < offsets[key] + lengths[key]) at = (offsets[key] + lengths[key] - normalizedViewportLength) / scrollRange;
		}
		
		private IWidgetSet widgetSet {
			get => _widgetSet.value;
			set => _widgetSet.value = value;
		}

		
		private void Refresh() {
			displayed.Clear();
			widgets.Clear();
			ComputeSpread();
			UpdateDisplay(at);
			
			onRefresh.Invoke();
		}
		
		#if UNITY_EDITOR
		private void OnValidate() {
			margins.pattern = scrollType switch {
				ScrollType.VERTICAL        => hAlignment == HAlignment.STRETCH ? Margins.Pattern.HORIZONTAL : Margins.Pattern.BOTH,
				ScrollType.HORIZONTAL      => vAlignment == VAlignment.STRETCH ? Margins.Pattern.VERTICAL   : Margins.Pattern.BOTH,
				ScrollType.VERTICAL_GRID   => Margins.Pattern.HORIZONTAL,
				ScrollType.HORIZONTAL_GRID => Margins.Pattern.VERTICAL,
				ScrollType.SPLINE          => Margins.Pattern.NONE
			};

			if (!Application.isPlaying) return;
			ComputeSpread();
			UpdateDisplay(at, preview: true);
		}
		#endif
		
		private void OnRectTransformDimensionsChange() {
			if (!Application.isPlaying) return;
			ComputeSpread();
			UpdateDisplay(at, preview: false);
		}

		private int ComputeStackCount() => scrollType switch {
			ScrollType.VERTICAL_GRID   => (int)Mathf.Max(1, Mathf.Floor((viewport.rect.width                   - cellSize.x) / (cellSize.x + spacing) + 1)),
			ScrollType.HORIZONTAL_GRID => (int)Mathf.Max(1, Mathf.Floor((viewport.rect.height                  - cellSize.y) / (cellSize.y + spacing))    + 1),
			_                          => 1
		};

		
		private void UpdateDisplay(float narrowed, bool preview = false) {
			var c = ComputeStackCount();
			narrowed *= scrollRange;
			
			for (int i = 0; i < count; i++) {
				float weight = GetWeight(i);
				
				if (weight == 0                 && displayed.Contains(i)) Hide(i);
				if (weight  > 0 && !displayed.Contains(i)) Show(i, preview);
			}

			foreach (int idx in displayed) {
				var widget = widgets[idx];
				var weight = GetWeight(idx);
				{
					widget.GetComponents<IWeightedWidget>(weightDrivers);
					foreach (var weightedWidget in weightDrivers) weightedWidget.weight = weight;
				}
				var px = (offsets[idx] - narrowed) * listToViewport; // pivot on renderspace
				var pivot = (widget.anchorMax + widget.anchorMin) * 0.5f;
				var alignOffsetVector = scrollType switch {
					ScrollType.VERTICAL        => new Vector2(         0, -px                     * viewport.rect.height),
					ScrollType.VERTICAL_GRID   => new Vector2(         0, -px                     * viewport.rect.height),
					ScrollType.HORIZONTAL      => new Vector2((px - 1)                            * viewport.rect.width, 0),
					ScrollType.HORIZONTAL_GRID => new Vector2((px - 1)                            * viewport.rect.width, 0),
					ScrollType.SPLINE          => (Vector2)(spline?.EvaluatePosition(px) ?? float3.zero).xy,
					_                          => throw new ArgumentOutOfRangeException()
				};
				var alignAnchorBase = scrollType switch {
					ScrollType.VERTICAL        => new Vector2(         0, -1 * (1 - widget.pivot.y) * widget.rect.height),
					ScrollType.VERTICAL_GRID   => new Vector2(         0, -1 * (1 - widget.pivot.y) * widget.rect.height),
					ScrollType.HORIZONTAL      => new Vector2(widget.pivot.x     * widget.rect.width,   0),
					ScrollType.HORIZONTAL_GRID => new Vector2(widget.pivot.x     * widget.rect.width,   0),
					ScrollType.SPLINE          => Vector2.zero,
					_                          => throw new ArgumentOutOfRangeException()
				};
				var alignViewOffset = scrollType switch {
					ScrollType.VERTICAL        => new Vector2(0,              (1 - pivot.y) * viewportLength),
					ScrollType.VERTICAL_GRID   => new Vector2(0,              (1 - pivot.y) * viewportLength),
					ScrollType.HORIZONTAL      => new Vector2((1 - pivot.x) * viewportLength, 0            ),
					ScrollType.HORIZONTAL_GRID => new Vector2((1 - pivot.x) * viewportLength, 0            ),
					ScrollType.SPLINE          => Vector2.zero,
					_                          => throw new ArgumentOutOfRangeException()
				};
				
				
				var gridOffset = scrollType switch {
					ScrollType.VERTICAL_GRID   => new Vector2((idx % c) * cellSize.x + (idx % c) * spacing, 0),
					ScrollType.HORIZONTAL_GRID => new Vector2(0, -1 * ((idx % c) * cellSize.y + (idx % c) * spacing)),
					_                          => Vector2.zero
				};
			
				
				float aMargin = scrollType switch {
					ScrollType.SPLINE          => 0,
					ScrollType.HORIZONTAL      => margins.top,
					ScrollType.HORIZONTAL_GRID => margins.top,
					ScrollType.VERTICAL        => margins.left,
					ScrollType.VERTICAL_GRID   => margins.left
				};
				
				float bMargin = scrollType switch {
					ScrollType.SPLINE          => 0,
					ScrollType.HORIZONTAL      => margins.bottom,
					ScrollType.HORIZONTAL_GRID => margins.bottom,
					ScrollType.VERTICAL        => margins.right,
					ScrollType.VERTICAL_GRID   => margins.right
				};

				if (scrollType == ScrollType.VERTICAL && hAlignment == HAlignment.STRETCH) {
					widget.rectTransform().     SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, viewport.rect.width  - aMargin - bMargin);
				}

				if (scrollType == ScrollType.HORIZONTAL && vAlignment == VAlignment.STRETCH) {
					widget.rectTransform().     SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, viewport.rect.height - aMargin - bMargin);
				}
				if (scrollType is ScrollType.VERTICAL_GRID or ScrollType.HORIZONTAL_GRID) {
					widget.rectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cellSize.x);
					widget.rectTransform().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,   cellSize.y);
				}

				var alignAnchorMargin = scrollType switch {
					ScrollType.VERTICAL        or ScrollType.VERTICAL_GRID   => hAlignment switch {
							HAlignment.NONE    => Vector2.zero,
							_                  => new Vector2(0 - pivot.x,                0)               * viewport.rect.width  - new Vector2(0 - widget.pivot.x,          0)                           * widget.rect.width
						},
					ScrollType.HORIZONTAL      or ScrollType.HORIZONTAL_GRID => vAlignment switch {
							VAlignment.NONE    => Vector2.zero,
							_                  => new Vector2(0,                          1 - pivot.y)               * viewport.rect.height - new Vector2(0,                          1 - widget.pivot.y)          * widget.rect.height
						},
					ScrollType.SPLINE          => Vector2.zero,
					_                          => throw new ArgumentOutOfRangeException()
				};

				var blockLength = GetBlockLength(widget);
				var exactAlign = scrollType switch {
					ScrollType.VERTICAL        or ScrollType.VERTICAL_GRID => hAlignment switch {
							HAlignment.NONE    => Vector2.zero,
							HAlignment.STRETCH => new Vector2(0.5f, 0)                      * (viewport.rect.width  - blockLength)                      + aMargin * 0.5f * Vector2.right + bMargin * 0.5f * Vector2.left,
							HAlignment.LEFT    => new Vector2(0, 0)                         * (viewport.rect.width  - blockLength),
							HAlignment.CENTER  => new Vector2(0.5f, 0)                      * (viewport.rect.width  - blockLength),
							HAlignment.RIGHT   => new Vector2(1f, 0)                        * (viewport.rect.width  - blockLength),
							_ => throw new ArgumentOutOfRangeException()
						},
					ScrollType.HORIZONTAL      or ScrollType.HORIZONTAL_GRID => vAlignment switch {
							VAlignment.NONE    => Vector2.zero,
							VAlignment.STRETCH => new Vector2(0,   -0.5f)                   * (viewport.rect.height - blockLength)                      + aMargin * 0.5f * Vector2.down  + bMargin * 0.5f * Vector2.up,
							VAlignment.TOP     => new Vector2(0, -0f)                       * (viewport.rect.height - blockLength),
							VAlignment.CENTER  => new Vector2(0, -0.5f)                     * (viewport.rect.height - blockLength),
							VAlignment.BOTTOM  => new Vector2(0, -1f)                       * (viewport.rect.height - blockLength),
							_ => throw new ArgumentOutOfRangeException()
						},
					ScrollType.SPLINE          => Vector2.zero,
					_                          => throw new ArgumentOutOfRangeException()
				};

				var t = MathfX.Remap01(px, start: -bias, end: 1 + bias, true);
				var tAmp = 1 - Mathf.Abs(t - midpoint);
				tAmp -= 0.5f - Mathf.Abs(0.5f - midpoint);
				
				float shp = shape switch {
					Shape.NONE  => 0,
					Shape.SLOPE => tAmp * amplitude,
					Shape.CURVE => (1 - Mathf.Cos(tAmp * Mathf.PI * 2)) * (amplitude / Mathf.PI),
					_           => throw new ArgumentOutOfRangeException()
				};
				
				var patternConst = scrollType switch {
					ScrollType.VERTICAL        or ScrollType.VERTICAL_GRID   => Vector2.right * viewport.rect.height,
					ScrollType.HORIZONTAL      or ScrollType.HORIZONTAL_GRID => Vector2.down  * viewport.rect.width,
					ScrollType.SPLINE          => Vector2.zero,
					_                          => throw new ArgumentOutOfRangeException()
				};
				
				var pattern = shp * patternConst;

				var shapeOffset = shape switch {
					Shape.NONE => Vector2.zero,
					_ => scrollType switch {
						ScrollType.VERTICAL        or ScrollType.VERTICAL_GRID   => Vector2.left * (widget.rect.height * (1 - widget.pivot.y)),
						ScrollType.HORIZONTAL      or ScrollType.HORIZONTAL_GRID => Vector2.up   * (widget.rect.width  *      widget.pivot.x),
						ScrollType.SPLINE          => Vector2.zero,
						_                          => throw new ArgumentOutOfRangeException()
					} * (amplitude * offset)
				};

				
				pattern += shapeOffset;
			    
				widget.anchoredPosition 
					= alignOffsetVector
					+ alignAnchorBase
					+ alignViewOffset
					+ gridOffset
					+ alignAnchorMargin
					+ exactAlign
					+ pattern;
			}
			
			steps = Mathf.CeilToInt(count * 1.0f / c);
			onScroll.Invoke(_at);
		}












		private float GetBlockLength(RectTransform widget) {
			int c = ComputeStackCount();
			return scrollType switch {
				ScrollType.VERTICAL        => widget.rect.width,
				ScrollType.HORIZONTAL      => widget.rect.height,
				ScrollType.VERTICAL_GRID   => (c * cellSize.x + (c - 1) * spacing),
				ScrollType.HORIZONTAL_GRID => (c * cellSize.y + (c - 1) * spacing),
				ScrollType.SPLINE          => 0,
				_                          => throw new ArgumentOutOfRangeException()
			};
		}
		
		private void Hide(int index) {
			displayed.Remove(index);
			widgets.Remove(index);
			widgetSet.Release(index);
		}
		
		private void Show(int index, bool preview) {
			var widget = widgetSet.Request(index, viewport, preview);
			widgets.Add(index, widget);
			displayed.Add(index);
		}

		private void ComputeSpread() {
			offsets.Clear();
			lengths.Clear();

			if (count == 0) return;

			var origin = scrollType switch {
				ScrollType.SPLINE
				or ScrollType.HORIZONTAL
				or ScrollType.HORIZONTAL_GRID => margins.left,
				
				ScrollType.VERTICAL
				or ScrollType.VERTICAL_GRID   => margins.top
			};
			var end = scrollType switch {
				ScrollType.SPLINE
				or ScrollType.HORIZONTAL
				or ScrollType.HORIZONTAL_GRID => margins.right,
				
				ScrollType.VERTICAL
				or ScrollType.VERTICAL_GRID   => margins.bottom
			};

			var c = ComputeStackCount();
			
			var offset = origin;
			for (int i = 0; i < count; i++) {
				offsets.Add(offset);
				
				var length = GetLength(i);
				lengths.Add(length);
				
				if (i % c == c - 1) {
					offset += length;
					offset += i == count - 1 ? 0 : spacing;
				}
			}

			// stackCount may be over the item count, so add the incomplete row manually
			offset += count % c == 0 ? 0 : GetLength(count - 1);

			var listLength = offset + end;
			float _viewportLength = scrollType switch {
				ScrollType.VERTICAL        => viewport.rect.height,
				ScrollType.HORIZONTAL      => viewport.rect.width,
				ScrollType.VERTICAL_GRID   => viewport.rect.height,
				ScrollType.HORIZONTAL_GRID => viewport.rect.width,
				ScrollType.SPLINE          => spline?.CalculateLength() ?? 1,
				_                          => throw new ArgumentOutOfRangeException()
			};
			
			viewportLength              = _viewportLength;
			listToViewport              = listLength / viewportLength;
			scrollRange                 = Mathf.Max(0, listLength - viewportLength) / listLength;
			scrollSpeedScale            = 1f / Mathf.Max(1, listLength - viewportLength);
			normalizedViewportLength    = viewportLength / listLength;
			
			for (int i = 0; i < count; i++) offsets[i] /= listLength;
			for (int i = 0; i < count; i++) lengths[i] /= listLength;
		}

		private float GetLength(int index) {
			var size = widgetSet.Size(index);
			return scrollType switch {
				ScrollType.VERTICAL        => size.y,
				ScrollType.HORIZONTAL      => size.x,
				ScrollType.VERTICAL_GRID   => cellSize.y,
				ScrollType.HORIZONTAL_GRID => cellSize.x,
				ScrollType.SPLINE          => itemSpread switch {
					LughItemSpread.HORIZONTAL => size.x,
					LughItemSpread.VERTICAL   => size.y,
					LughItemSpread.MIN        => Mathf.Min(size.x, size.y),
					LughItemSpread.MAX        => Mathf.Max(size.x, size.y),
					LughItemSpread.AVERAGE    => (size.x + size.y) * 0.5f,
					_                         => throw new ArgumentOutOfRangeException()
				},
				_ => throw new ArgumentOutOfRangeException()
			};
		}
		
		private float GetWeight(int idx) {
			var baseValue      = 1;
			var absIdxStart    = offsets[idx];
			var absIdxEnd      = offsets[idx] + lengths[idx];
			var absWindowStart = at * scrollRange;
			var absWindowEnd   = absWindowStart + normalizedViewportLength;
			
			var doIn   = Mathf.Min(baseValue, 1 - MathfX.Remap01(absWindowStart, start: absIdxStart, end: absIdxEnd, true));
			var doOut  =                      MathfX.Remap01(absWindowEnd,         start: absIdxStart, end: absIdxEnd, true);

			return Mathf.Min(doIn, doOut);
		}
		
		private int IndexOf(GameObject element) {
			foreach (var idx in widgets.Keys) {
				if (element.IsChildOf(widgets[idx].gameObject)) return idx;
			}
			return -1;
		}
		
		
		
		public bool Handle(LughScrollEvent eventData) {
			at = Mathf.Clamp01(at - eventData.delta.y * scrollSpeed);
			return true;
		}

		public bool Handle(LughSelectionBroadcast eventData) {
			if (!autoScrollContexts.Intersects(eventData.system.activeScheme)) return false;
			var cursorIdx = IndexOf(eventData.system.selection);
			if (cursorIdx != -1) ForceDisplay(cursorIdx);
			return false;
		}
		
		public bool Handle(LughNavEvent eventData) {
			var index = IndexOf(eventData.system.selection);
			if (index == -1) return false;
			var cursorXf = eventData.system.selection.transform.rectTransform();
			var cFind = LughNavUtility.Find(eventData.system.actor, cursorXf, eventData.dir);
			if (cFind != null && IndexOf(cFind.gameObject) != -1) return false; // block gamespace nav if a renderspace navigation is possible

			var c = ComputeStackCount();
			var lines = Mathf.CeilToInt(count * 1.0f / c);
			// Horizontal types run their lines left to right and stack within a line top to bottom.
			var dir = scrollType is not (ScrollType.HORIZONTAL or ScrollType.HORIZONTAL_GRID) ? eventData.dir : eventData.dir switch {
				LughNavDirection.LEFT => LughNavDirection.UP,   LughNavDirection.UP   => LughNavDirection.LEFT,
				LughNavDirection.RIGHT => LughNavDirection.DOWN, LughNavDirection.DOWN => LughNavDirection.RIGHT,
				var other => other
			};
			if (dir  == LughNavDirection.UP    && index  < c
				|| dir    == LughNavDirection.RIGHT && index % c >= c - 1
				|| dir    == LughNavDirection.DOWN  && index >= (lines - 1) * c
				|| dir    == LughNavDirection.LEFT  && index % c == 0) return false; // terminator
			
			switch (dir) {
				case LughNavDirection.UP    : index -= c;        break;
				case LughNavDirection.RIGHT : index++;           break;
				case LughNavDirection.DOWN  : index += c;        break;
				case LughNavDirection.LEFT  : index--;           break;
			}
			index = Mathf.Clamp(index, 0, count - 1);
			
			ForceDisplay(index);
			var find = LughNavUtility.Find(eventData.system.actor, cursorXf, eventData.dir);
			if (find != null && IndexOf(find.gameObject) != -1) {
				eventData.system.Select(eventData.source, find.gameObject);
				return true;
			}
			if (widgets.TryGetValue(index, out var go)) eventData.system.Select(eventData.source, go.gameObject);
			return true;
		}
	}
}
