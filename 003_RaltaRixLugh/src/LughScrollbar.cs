/*
 * Positions and sizes a scrollbar handle from a 0..1 value, either alone or mirroring a linked
 * IScroller. The value changes through the scroller's onScroll, through scroll events and through
 * drags, and these routes feed Refresh, which places the handle along the axis given by direction.
 * A linked scroller supplies the handle size and the step count, and it receives the value back
 * from scroll and drag input. Without one, _handleRatio, steps and scrollSpeedMult are used.
 */
using System;
using UnityEngine;

namespace RaltaRix.Lugh
{
	public class LughScrollbar : LughInteractable, ILughEventHandler<LughScrollEvent>, ILughEventHandler<LughDragSrcEvent> {
		public enum Direction
		{
			TOP_TO_BOTTOM,
			LEFT_TO_RIGHT,
			BOTTOM_TO_TOP,
			RIGHT_TO_LEFT,
		}
		
		public enum Anchoring
		{
			STRETCH,
			PIVOT,
		}

		[Space]
		public RectTransform handle;
		[SerializeField] IScrollerProxy _scroller;
		
		[Space]
		[SerializeField, Range(0,1)] float _at;
		[Space]
		public Direction direction;
		public Anchoring anchoring;
		[Header("With Linked Scroller")]
		public int rowsPerStep;
		[Header("No Linked Scroller")]
		public float scrollSpeedMult;
		[SerializeField, Range(0,1)] float _handleRatio;
		public int steps;
		
		public IScroller scroller {
			get => _scroller.value;
			set => UDP.Set<IScroller>(_scroller, value, RefreshScroller);
		}

		/// <summary>
		/// Moves the onScroll and onRefresh listeners from prev to next, then refreshes. Passing
		/// the same scroller for both, as OnEnable does, removes and re-adds the listeners so they
		/// are not registered twice.
		/// </summary>
		void RefreshScroller(IScroller prev, IScroller next)
		{
			if (prev != null) {
				prev.onScroll.RemoveListener(SetAt);
			}
			if (next != null) {
				next.onScroll.AddListener(SetAt);
			}
			
			if (prev != null) {
				prev.onRefresh.RemoveListener(Refresh);
			}
			if (next != null) {
				next.onRefresh.AddListener(Refresh);
			}
			Refresh();
		}

		void SetAt(float at)
			=> this.at = at;

		public float at {
			get {
				if (scroller != null) {
					// The raw _at is snapped by MathfX.FractionalStep, with scroller.steps /
					// rowsPerStep as the step count; a rowsPerStep of 0 yields 0 steps rather than
					// a division by zero.
					return MathfX.FractionalStep(0, 1, rowsPerStep == 0 ? 0 : scroller.steps / rowsPerStep, _at);
				}
				else {
					return MathfX.FractionalStep(0, 1, steps, _at);
				}
			}
			set => UDP.Set(ref _at, Mathf.Clamp01(value), Refresh);
		}

		public float handleRatio {
			get {
				if (scroller != null) {
					return Mathf.Clamp01(scroller.viewportRatio);
				}
				return _handleRatio;
			}
			set => UDP.Set(ref _handleRatio, Mathf.Clamp01(value), Refresh);
		}
		
		RectTransform bar => transform as RectTransform;

		protected void OnRectTransformDimensionsChange()
		{
			Refresh();
		}

		enum Axis
		{
			HORIZONTAL,
			VERTICAL,
		}

		Axis axis => direction switch {
			Direction.LEFT_TO_RIGHT or Direction.RIGHT_TO_LEFT => Axis.HORIZONTAL,
			Direction.TOP_TO_BOTTOM or Direction.BOTTOM_TO_TOP => Axis.VERTICAL,
		};

		protected override void OnEnable()
		{
			base.OnEnable();
			RefreshScroller(scroller, scroller);			
		}

		protected void OnDestroy()
		{
			// A destroyed bar stops following its scroller, which may live on.
			RefreshScroller(scroller, null);
		}

		public bool Handle(LughScrollEvent eventData) {
			float speedMult = scroller == null ? scrollSpeedMult : scroller.scrollSpeed;
			// Subtracting means a positive y delta moves toward 0: with _at 0.5, delta.y 1 and
			// speed 0.1, _at becomes 0.4.
			_at = Mathf.Clamp01(_at - eventData.delta.y * speedMult);
			Refresh();
			if (scroller != null) {
				scroller.at = at;
			}
			return true;
		}

		public bool Handle(LughDragSrcEvent eventData) {
			if (!eventData.state) {
				return true;
			}
			return MoveToPoint(eventData.position);
		}

		float GetHandleSize()
		{
			// STRETCH uses handleRatio, which Refresh also applies to the handle's length. PIVOT
			// keeps the handle's own size and measures it as a fraction of the bar along the
			// active axis.
			return anchoring switch {
				Anchoring.STRETCH => handleRatio,
				Anchoring.PIVOT => axis == Axis.VERTICAL
					? Vector2X.InverseScaledBy(handle.rect.size, bar.rect.size).y
					: Vector2X.InverseScaledBy(handle.rect.size, bar.rect.size).x,
			};
		}

		void Refresh() {
			if (bar == null || handle == null) {
				return;
			}
			var size = GetHandleSize();
			// at is remapped into the range size/2 to 1 - size/2; with size 0.2 that range is 0.1
			// to 0.9. The two reversed directions then flip it.
			float margin = MathfX.Remap(at, 0, 1, size * 0.5f, 1 - size * 0.5f);
			if (direction is Direction.TOP_TO_BOTTOM or Direction.RIGHT_TO_LEFT) {
				margin = 1 - margin;
			}
			if (anchoring == Anchoring.STRETCH) {
				switch (axis) {
					case Axis.HORIZONTAL:
						handle.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, handleRatio * bar.rect.width);
						break;
					case Axis.VERTICAL:
						handle.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, handleRatio * bar.rect.height);
						break;
				}
			}
			// localPosition is measured from the bar pivot: margin 0.9, pivot 0.5 and width 200
			// give 80. The saved anchoredPosition then restores the off-axis coordinate, so only
			// the axis component moves.
			var backup = handle.anchoredPosition;
			handle.localPosition = axis switch {
				Axis.HORIZONTAL => new Vector2((margin - bar.pivot.x) * bar.rect.width, 0),
				Axis.VERTICAL => new Vector2(0, (margin - bar.pivot.y) * bar.rect.height),
			};
			switch (axis) {
				case Axis.HORIZONTAL:
					handle.anchoredPosition = new Vector2 (handle.anchoredPosition.x, backup.y);
					break;
				case Axis.VERTICAL:
					handle.anchoredPosition = new Vector2 (backup.x, handle.anchoredPosition.y);
					break;
			}
		}

		bool MoveToPoint(Vector2 point) {
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(bar, point, null, out var localPoint)) {
				return false;
			}
			// The local point is rescaled by the bar size and offset by the pivot to give a 0..1
			// position along the bar. It is flipped for the reversed directions so that it matches
			// Refresh.
			var pos = Vector2X.InverseScaledBy(localPoint, bar.rect.size) + bar.pivot;
			if (direction is Direction.TOP_TO_BOTTOM or Direction.RIGHT_TO_LEFT) {
				pos = Vector2.one - pos;
			}
			float axisPos = axis switch {
				Axis.HORIZONTAL => pos.x,
				Axis.VERTICAL => pos.y,
			};
			var size = GetHandleSize();
			at = MathfX.Remap(axisPos, 
				size * 0.5f, 1 - size * 0.5f,
				0, 1
			);
			if (scroller != null) {
				scroller.at = at;
			}
			return true;
		}
		
		bool ILughEventHandler<LughScrollEvent>.enabled => enabled;

		bool ILughEventHandler<LughDragSrcEvent>.enabled => enabled;
	}
}
