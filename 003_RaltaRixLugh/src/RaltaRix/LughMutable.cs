/*
 * Locks or flags a Lugh control while the active control scheme matches controlSchemes. It
 * subscribes to LughSystem broadcasts while enabled and evaluates the scheme relevant to its
 * GameObject on enable. Each evaluation either acquires interaction and selection locks, sets the
 * optional state and fires onToggledOn, or releases the locks, clears the state and fires
 * onToggledOff. Disabling unsubscribes and releases the locks.
 */
using UnityEngine;
using UnityEngine.Events;
using RaltaRix.Lugh;

namespace RaltaRix
{
    public class LughMutable : MonoBehaviour, ILughEventHandler<LughContextBroadcast>
    {
        [SerializeField] ILughInteractableProxy _interactable;
        [SerializeField] ILughSelectableProxy _selectable;

        #region Properties
        public ILughInteractable interactable
        {
            get { return _interactable.value; }
            set { this._interactable.value = value; }
        }

        public ILughSelectable selectable
        {
            get { return _selectable.value; }
            set { this._selectable.value = value; }
        }
        #endregion

        #region Settings
        [Space]public MultiTag controlSchemes = new MultiTag();
        [Space] public bool lockInteractable = false;
        public bool lockSelectable = false;

        [Hidden] public bool useSetState = false;
        [ToggledAttribute("useSetState")] public string setState = "stateName";
        #endregion

        #region Behaviour
        // Events
        [Space] public UnityEvent onToggledOn;
        public UnityEvent onToggledOff;

        // Internal data
        bool isOn = false;

        // Internal data
        MultiLock.Handle interactableLock;
        MultiLock.Handle selectableLock;
        #endregion

        #region Behaviour
        void OnEnable()
        {
            LughSystem.Subscribe(this);

            // GetRelevant may return nothing, in which case a null scheme is passed to the
            // intersection test.
            UpdateState(LughSystem.GetRelevant(gameObject)?.activeScheme);
        }

        void OnDisable()
        {
            LughSystem.UnsubscribeAll(this);
            this.interactableLock.Release();
            this.selectableLock.Release();

            // OnEnable applies the state again.
            if (isOn && this.interactable != null && useSetState)
                this.interactable.SetState(setState, false);
        }

        bool UpdateState(IAssetSelection scheme)
        {
            // Recomputed from scratch on each call with no comparison to the previous result, so
            // onToggledOn or onToggledOff fires on every broadcast and every enable.
            this.isOn = controlSchemes.Intersects(scheme);

            if (isOn)
            {
                // The handles are reacquired, so repeated matches hold one lock each; they are
                // released when the scheme stops matching or this component is disabled.
                if (this.interactable != null && lockInteractable)
                {
                    this.interactableLock = interactable.interactionLock.Reacquire(this.interactableLock);
                    this.interactableLock.active = true;
                }

                if (this.selectable != null && lockSelectable)
                {
                    this.selectableLock = selectable.selectionLock.Reacquire(this.selectableLock);
                    this.selectableLock.active = true;
                }

                // Each use of a proxy value is guarded because it can be null.
                if (this.interactable != null && useSetState)
                    this.interactable.SetState(setState, true);

                this.onToggledOn.Invoke();
            }
            else
            {
                // Both handles are released whether or not the lock flags were set.
                this.interactableLock.Release();
                this.selectableLock.Release();

                if (this.interactable != null && useSetState)
                    this.interactable.SetState(setState, false);

                this.onToggledOff.Invoke();
            }

            return false;
        }

        bool ILughEventHandler<LughContextBroadcast>.Handle(LughContextBroadcast eventData)
        {
            // The broadcast's scheme replaces whatever was evaluated at enable time.
            return UpdateState(eventData.scheme);
        }
        #endregion
    }
}
