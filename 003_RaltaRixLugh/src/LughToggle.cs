/*
 * A boolean control whose value flips on each trigger event. Requested changes pass through
 * ProcessOnApply, which may veto or alter them, and applied changes are announced through data
 * binding, a "toggled" state and UnityEvents.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
	[AddComponentMenu("Lugh/Controls/Lugh Toggle", 35)]
	[SelectionBase]
	[DisallowMultipleComponent]
	public class LughToggle : LughControl, ILughEventHandler<LughTriggerEvent>, IControl<bool> {
		[SerializeField] bool _value;
		
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> {}
		
		[Space]
		public ToggleEvent onToggle;
		public UnityEvent onToggleOn;
		public UnityEvent onToggleOff;

		public Action<ValuePayload<bool>> onApply { get; set; }
		public Action<ValuePayload<bool>> onForce { get; set; }

		public bool value => _value;

		public void Try(bool value) {
			if (value == this.value) {
				return;
			}
			// ProcessOnApply can change value by ref; the result is applied only when it returns
			// true.
			if (this.ProcessOnApply(ref value)) {
				Set(value);
			}
		}

		public bool Set(bool value) {
			// When UDP.Set reports no change, nothing is signalled or invoked.
			if (!UDP.Set(ref _value, value)) {
				return false;
			}
			DataBinder.I.Signal(DataPoint.Build(this));
			this.ProcessOnForce(value);
			SetState("toggled", this.value);
			onToggle.Invoke(this.value);
			var toggleEvent = this.value ? onToggleOn : onToggleOff;
			toggleEvent.Invoke();
			return true;
		}
		
		public bool Handle(LughTriggerEvent eventData) {
			// A locked control still reports the trigger as handled.
			if (!interactionLock) {
				Try(!value);
			}
			return true;
		}

		bool ILughEventHandler<LughTriggerEvent>.enabled => enabled;
	}
}
