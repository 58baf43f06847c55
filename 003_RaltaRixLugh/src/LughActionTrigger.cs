/*
 * Invokes onTrigger when an action broadcast names this component's action, provided the object is
 * active and enabled and its optional interactable is unlocked and passes IsHot.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
	public class LughActionTrigger : MonoBehaviour, ILughEventHandler<LughActionBroadcast> {
		[SerializeField] ILughInteractableProxy _interactable;
		
		public string action;
		[Space]
		public UnityEvent onTrigger;
		
		public ILughInteractable interactable
		{
			get => _interactable.value;
			set => _interactable.value = value;
		}
		void OnEnable()
		{
			LughSystem.Subscribe<LughActionBroadcast>(this);
		}

		void OnDisable()
		{
			LughSystem.UnsubscribeAll(this);
		}

		public bool Handle(LughActionBroadcast eventData) {
			// Any failed check returns false without consuming the event.
			if (action != eventData.action) {
				return false;
			}
			if (!this.gameObject.activeInHierarchy || !this.enabled) {
				return false;
			}
			// With no interactable assigned, the lock and IsHot checks are both skipped.
			if (interactable != null && interactable.interactionLock.locked) {
				return false;
			}
			if (interactable != null && !interactable.gameObject.IsHot()) {
				return false;
			}
			LughSystem.ConsumeEvent();
			onTrigger.Invoke();
			return true;
		}

		bool ILughEventHandler<LughActionBroadcast>.enabled => enabled;
	}
}
