/*
 * Turns navigation events in chosen directions into UnityEvents, one for each direction. While
 * enabled it subscribes to nav events. Handle checks the direction against the directions mask and
 * requires the object to be active and enabled. It also requires any assigned interactable to be
 * free of an interaction lock, then invokes the matching event and returns true.
 */
using RaltaRix.Messaging;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
    public class LughNavTrigger : MonoBehaviour, ILughEventHandler<LughNavEvent>
    {
        [System.Flags]
        public enum Directions { LEFT = (1), UP = (1 << 1), RIGHT = (1 << 2), DOWN = (1 << 3) }

        [SerializeField]
        private ILughInteractableProxy           _interactable             = null;

        public  Directions      directions;

        [Space]
        public  UnityEvent      onTriggerLeft;
        public  UnityEvent      onTriggerRight;
        public  UnityEvent      onTriggerUp;
        public  UnityEvent      onTriggerDown;

        private IPushHandle     actionHandle                = null;

        public ILughInteractable interactable
        {
            get
            {
                return  _interactable.value;
            }
            set
            {
                _interactable.value = value;
            }
        }

        private void OnEnable()
        {
            LughSystem.Subscribe<LughNavEvent>(this);
        }

        private void OnDisable()
        {
            LughSystem.UnsubscribeAll(this);
        }

        public bool Handle(LughNavEvent eventData)
        {
            // Example: with directions LEFT | RIGHT, an UP event fails Match and the handler
            // returns false, leaving the event to others.
            if (!Match(directions, eventData.dir))
                return  false;
            if (!gameObject.activeInHierarchy || !enabled)
                return  false;
            // With no interactable assigned, the lock check is skipped.
            if (interactable != null)
            {
                if (interactable.interactionLock.locked)
                    return  false;
            }

            switch (eventData.dir)
            {
                case LughNavDirection.LEFT:
                    onTriggerLeft.Invoke();
                    break;
                case LughNavDirection.UP:
                    onTriggerUp.Invoke();
                    break;
                case LughNavDirection.RIGHT:
                    onTriggerRight.Invoke();
                    break;
                case LughNavDirection.DOWN:
                    onTriggerDown.Invoke();
                    break;
            }
            // Returning true reports the event as handled once its UnityEvent has fired.
            return  true;
        }

        /// <summary>
        /// Maps each nav direction to its flag; any other direction value never matches.
        /// </summary>
        private bool Match(Directions directions, LughNavDirection navDir)
        {
            switch (navDir)
            {
                case LughNavDirection.LEFT:
                    return  Bitmask.IsSet(directions, Directions.LEFT);
                case LughNavDirection.UP:
                    return  Bitmask.IsSet(directions, Directions.UP);
                case LughNavDirection.RIGHT:
                    return  Bitmask.IsSet(directions, Directions.RIGHT);
                case LughNavDirection.DOWN:
                    return  Bitmask.IsSet(directions, Directions.DOWN);
                default:
                    return  false;
            }
        }
    }
}
