/*
 * Keeps the number of toggles that are on within the bounds set by Policy. Each apply request
 * passes through ProcessRequest: the minimum check may refuse to turn the last toggle off, and the
 * maximum check forces the others off when too many would be on. Init also applies the minimum
 * once, turning defaultToggle on when the group is empty under ONE_TO_ONE or ONE_TO_MANY.
 */
using UnityEngine;
using UnityEngine.Events;

using TMPro;

namespace RaltaRix.Lugh {
	/// <summary>
	/// This component represents a coherent set of toggles, whose behaviours follow a certain selection policy.
	/// </summary>
	public class ToggleGroup : MonoBehaviour, IGuiComponent {
		/// <summary>
		/// Caps at one: ZERO_OR_ONE, ZERO_TO_ONE and ONE_TO_ONE. No minimum: NO_CONSTRAINT and
		/// ZERO_OR_ONE. ZERO_TO_ONE and ZERO_TO_MANY keep one toggle on only once something is on.
		/// </summary>
		public enum Policy {
			NO_CONSTRAINT,
			ZERO_OR_ONE,
			ZERO_TO_ONE,
			ZERO_TO_MANY,
			ONE_TO_ONE,
			ONE_TO_MANY,
		}

		[System.Serializable] public class SelectionEvent : UnityEvent<int> {}

		public IBoolControlSetProxy _toggleSet = new();

		[SerializeField] private Policy _policy = Policy.ZERO_OR_ONE;
		/// <summary>
		/// -1 means there is no default toggle.
		/// </summary>
		public int defaultToggle = -1;

		public IControlSet<bool> toggleSet => this._toggleSet.value;
		public Policy policy => this._policy;

		private bool initialized = false;

		private void OnEnable() => this.Init();

		public void Init() {
			if (!UDP.RunOnce(ref this.initialized)) { return; }

			var s = this.toggleSet; s.onApply += this.ProcessRequest;
			this.ApplyMinConstraint(-1, false);
		}

		//
		// METHODS

		private void ProcessRequest(IndexPayload<bool> payload) {
			payload.result = this.ApplyMinConstraint(payload.index, payload.result);
			payload.result = this.ApplyMaxConstraint(payload.index, payload.result);
		}

		private bool ApplyMinConstraint(int changedIdx, bool value) {
			if ((value == true) || (this.toggleSet == null) || (this.toggleSet.count == 0)) { return value; }

			var prevCount = 0;
			for (var i = 0; i < this.toggleSet.count; i++) { prevCount += this.toggleSet[i] ? 1 : 0; }
			// Assumes the changed toggle is one of those now on. changedIdx -1 is the start-up
			// check, where nothing changes.
			var nextCount = Mathf.Max(0, prevCount + (changedIdx == -1 ? 0 : - 1));
			var minCountPolicy = (this.policy == Policy.NO_CONSTRAINT) || (this.policy == Policy.ZERO_OR_ONE) || (prevCount == 0 && (this.policy == Policy.ZERO_TO_MANY || this.policy == Policy.ZERO_TO_ONE));
			// Returning true refuses the change. Under ONE_TO_ONE with only toggle 2 on, turning 2
			// off gives counts of 1 then 0, so toggle 2 stays on.
			if ((changedIdx != -1) && (nextCount == 0) && (!minCountPolicy)) { return true; }
			if ((changedIdx == -1) && (this.defaultToggle != -1) && (nextCount == 0) && (!minCountPolicy)) { this.toggleSet.Force(this.defaultToggle, true); }
			return false;
		}

		private bool ApplyMaxConstraint(int changedIdx, bool value) {
			if ((value == false) || (this.toggleSet == null) || (this.toggleSet.count == 0)) { return value; }

			var maxCountPolicy = (this.policy == Policy.NO_CONSTRAINT) || (this.policy == Policy.ONE_TO_MANY) || (this.policy == Policy.ZERO_TO_MANY);

			var prevCount = 0;
			for (var i = 0; i < this.toggleSet.count; i++) { prevCount += this.toggleSet[i] ? 1 : 0; }
			var nextCount = Mathf.Max(0, prevCount + (changedIdx == -1 ? 0 : 1));
			// Under ZERO_OR_ONE with toggle 1 on, turning 3 on gives counts of 1 then 2, so every
			// toggle except 3 is forced off.
			if ((nextCount > 1) && (!maxCountPolicy)) {
				for (var i = 0; i < this.toggleSet.count; i++) { if (i != changedIdx) { this.toggleSet.Force(i, false); } }
			}
			return true;
		}
	}
}
