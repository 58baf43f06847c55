/*
 * Applies ToggleGroup's count policy to a widget set whose members can appear and disappear. When
 * the set creates a widget, that widget's bool control has its apply hook routed to ProcessRequest
 * along with the widget's index. The same hook is removed when the widget is released. States are
 * counted by reading each widget's fieldKey data point, and the start-up default is applied in
 * Start, which runs after OnEnable has called Init.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using TMPro;

namespace RaltaRix.Lugh {
	/// <summary>
	/// This component represents a coherent set of toggles, whose behaviours follow a certain selection policy.
	/// </summary>
	public class ToggleGroup02 : MonoBehaviour, IGuiComponent {
		public enum Policy {
			NO_CONSTRAINT,
			ZERO_OR_ONE,
			ZERO_TO_ONE,
			ZERO_TO_MANY,
			ONE_TO_ONE,
			ONE_TO_MANY,
		}

		[System.Serializable] public class SelectionEvent : UnityEvent<int> {}

		public IWidgetSetProxy _widgetSet = new();
		/// <summary>
		/// Names the bool field counted on each widget and, through FindControl, the control hooked
		/// on it.
		/// </summary>
		public string fieldKey = "selected";

		[SerializeField] private Policy _policy = Policy.ZERO_OR_ONE;
		public int defaultToggle = -1;

		public IWidgetSet widgetSet => this._widgetSet.value;
		public Policy policy => this._policy;

		private bool initialized = false;

		private void OnEnable() => this.Init();

		private void Start() {
			ApplyMinConstraint(-1, false);
		}

		public void Init() {
			if (!UDP.RunOnce(ref this.initialized)) { return; }

			var s = this.widgetSet; s.onRequest += this.OnCreateWidget;
			var t = this.widgetSet; t.onRelease += this.OnDeleteWidget;
		}

		//
		// METHODS

		private IControl<T> FindControl<T>(RectTransform widget, string fieldKey = null) {
			var fm = widget.GetComponent<FieldMap>();
			if (fm != null) { return fm.Control<T>(fieldKey); }
			if (fieldKey == null) { return widget.GetComponent<IControl<T>>(); }
			return widget.transform.Find(fieldKey).GetComponent<IControl<T>>();
		}

		private void OnCreateWidget(int index, RectTransform widget) {
			// LambdaCache records the lambda under the widget and the name apply, so
			// OnDeleteWidget can fetch that same delegate to unsubscribe. The index is captured
			// when the widget is created.
			var select = this.FindControl<bool>(widget, this.fieldKey); select.onApply += LambdaCache.Record<ValuePayload<bool>>(widget, "apply", (p) => this.ProcessRequest(index, p));
		}

		private void OnDeleteWidget(int index, RectTransform widget) {
			var select = this.FindControl<bool>(widget, this.fieldKey); select.onApply -= LambdaCache.Remove<ValuePayload<bool>>(widget, "apply");
		}

		private void ProcessRequest(int index, ValuePayload<bool> payload) {
			payload.result = this.ApplyMinConstraint(index, payload.result);
			payload.result = this.ApplyMaxConstraint(index, payload.result);
		}

		private bool ApplyMinConstraint(int changedIdx, bool value) {
			if ((value == true) || (this.widgetSet == null) || (this.widgetSet.count == 0)) { return value; }

			var prevCount = 0;
			// Counts come from the data points, not from the controls hooked above.
			for (var i = 0; i < this.widgetSet.count; i++) { prevCount += this.widgetSet[i][this.fieldKey].Get<bool>() ? 1 : 0; }
			var nextCount = Mathf.Max(0, prevCount + (changedIdx == -1 ? 0 : - 1));
			var minCountPolicy = (this.policy == Policy.NO_CONSTRAINT) || (this.policy == Policy.ZERO_OR_ONE) || (prevCount == 0 && (this.policy == Policy.ZERO_TO_MANY || this.policy == Policy.ZERO_TO_ONE));
			if ((changedIdx != -1) && (nextCount == 0) && (!minCountPolicy)) { return true; }
			// The default is switched on by writing to its field's data point.
			if ((changedIdx == -1) && (this.defaultToggle != -1) && (nextCount == 0) && (!minCountPolicy)) { this.widgetSet[this.defaultToggle][this.fieldKey].Set<bool>(true); }
			return false;
		}

		private bool ApplyMaxConstraint(int changedIdx, bool value) {
			if ((value == false) || (this.widgetSet == null) || (this.widgetSet.count == 0)) { return value; }

			var maxCountPolicy = (this.policy == Policy.NO_CONSTRAINT) || (this.policy == Policy.ONE_TO_MANY) || (this.policy == Policy.ZERO_TO_MANY);

			var prevCount = 0;
			for (var i = 0; i < this.widgetSet.count; i++) { prevCount += this.widgetSet[i][this.fieldKey].Get<bool>() ? 1 : 0; }
			var nextCount = Mathf.Max(0, prevCount + (changedIdx == -1 ? 0 : 1));
			if ((nextCount > 1) && (!maxCountPolicy)) {
				// Only widgets that are on are written, so widgets that are already off get no
				// Set.
				for (var i = 0; i < widgetSet.count; i++) { if (i != changedIdx) { if (this.widgetSet[i][this.fieldKey].Get<bool>()) { this.widgetSet[i][this.fieldKey].Set<bool>(false); } } }
			}
			return true;
		}
	}
}
