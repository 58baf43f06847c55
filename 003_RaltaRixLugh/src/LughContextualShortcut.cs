/*
 * Turns an interactable into a shortcut for a named action while the active control scheme is one
 * of a chosen set. On enable it subscribes to action and context broadcasts and reads the current
 * scheme. Each context broadcast re-runs UpdateState, which swaps the regular and shortcut
 * visuals, can set a named interactable state, and locks the selectable while the shortcut is on.
 * A matching action fires onTrigger and consumes the event when the interactable is hot, not
 * interaction-locked and allowed for the broadcasting actor. OnDisable unsubscribes and releases
 * the lock handles.
 */
using RaltaRix.Messaging;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
    public class LughContextualShortcut : MonoBehaviour, ILughEventHandler<LughActionBroadcast>, ILughEventHandler<LughContextBroadcast>
    {
        /// <summary>
        /// The default only matters when no scheme is known; see UpdateState.
        /// </summary>
        public enum DefaultState : int { REGULAR = 0, SHORTCUT = 1 }

        [SerializeField]
        private ILughInteractableProxy            _interactable             = null;

        [Space]
        public  DefaultState                    defaultState                = DefaultState.REGULAR;
        public  string                          shortcutAction              = "Cancel";
        /// <summary>
        /// Schemes for which the shortcut form is shown, compared against the incoming scheme with
        /// Intersects.
        /// </summary>
        public  MultiTag                        controlSchemes              = new MultiTag();

        public  GameObject                      regularVisual               = null;
        public  GameObject                      shortcutVisual              = null;

        /// <summary>
        /// When set, UpdateState writes the setState flag on the interactable, which requires an
        /// interactable to be assigned.
        /// </summary>
        [Hidden]
        public  bool                            useSetState                 = false;

        [Toggled("useSetState", false)]
        public  string                          setState                    = "shortcut";

        [Space]
        public  UnityEvent                      onTrigger;

        public ILughInteractable                interactable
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

        private ILughSelectable                 selectable
        {
            get
            {
                // Looked up on the interactable's object at each access, so it is null whenever
                // the interactable is null or carries no ILughSelectable.
                return  interactable?.gameObject.GetComponent<ILughSelectable>();
            }
        }

        private bool                            isShortcutOn                = false;

        private MultiLock.Handle                interactableLock            = new MultiLock.Handle();
        private MultiLock.Handle                selectableLock              = new MultiLock.Handle();

        protected void OnEnable()
        {
            LughSystem.Subscribe<LughContextBroadcast>(this);
            LughSystem.Subscribe<LughActionBroadcast>(this);

            // Reads the scheme from the event system relevant to this object, so the visuals are
            // right before the first context broadcast; with no system the scheme is null and
            // defaultState decides.
            var ies = LughSystem.GetRelevant(gameObject);
            UpdateState(scheme: ies?.activeScheme);
        }

        protected void OnDisable()
        {
            LughSystem.UnsubscribeAll(this);
            interactableLock.Release();
            // Releasing here drops any selection lock taken while the shortcut was on, so a
            // disabled shortcut leaves the selectable reachable.
            selectableLock.Release();
        }

        bool ILughEventHandler<LughActionBroadcast>.Handle(LughActionBroadcast eventData)
        {
            // Each failed check returns false, which leaves the action to the other handlers.
            if (eventData.action != shortcutAction)
                return  false;
            if (interactable == null)
                return  false;
            if (!LughNavUtility.IsHot(interactable.gameObject))
                return  false;
            if (interactable?.interactionLock)
                return  false;
            // With no ActorZone, the ?? true lets every actor through; with one, the broadcasting
            // system's actor must be set in its actors tag.
            if (!(LughNavUtility.GetActorZone(gameObject)?.actors[eventData.system.actor] ?? true))
                return  false;

            // The event is consumed only after every check above has passed.
            LughSystem.ConsumeEvent();
            onTrigger.Invoke();

            // do not propagate this action further
            return  true;
        }

        bool ILughEventHandler<LughContextBroadcast>.Handle(LughContextBroadcast eventData)
        {
            LughNavUtility.GetActorZone(gameObject);
            // The same actor filter applies, so context changes from actors the zone excludes
            // leave the state untouched.
            if (!(LughNavUtility.GetActorZone(gameObject)?.actors[eventData.system.actor] ?? true))
                return  false;

            UpdateState(scheme: eventData.scheme);

            // forward to other handlers
            return  false;
        }

        private bool UpdateState(IAssetSelection scheme)
        {
            // With no scheme, defaultState SHORTCUT turns the shortcut on; otherwise the
            // Intersects test against controlSchemes decides. For example, a context broadcast of
            // a scheme listed in controlSchemes gives true.
            isShortcutOn = (scheme == null && defaultState == DefaultState.SHORTCUT) || controlSchemes.Intersects(scheme);

            if (isShortcutOn)
            {
                // While the shortcut is shown the selectable is locked, so it cannot also be
                // reached by navigation; the handle is reacquired so repeated updates hold one
                // lock. With no selectable an empty handle is stored, so the later Release has
                // something to call.
                selectableLock = selectable?.selectionLock.Reacquire(selectableLock) ?? new  MultiLock.Handle();
                selectableLock.active = true;
                if (useSetState)
                    interactable.SetState(setState, true);
                if (regularVisual != null)
                    regularVisual.SetActive(false);
                if (shortcutVisual != null)
                    shortcutVisual.SetActive(true);
            }
            else
            {
                // Releasing frees the selectable for navigation again; the next switch to the
                // shortcut reacquires the handle.
                selectableLock.Release();
                if (useSetState)
                    interactable.SetState(setState, false);
                if (regularVisual != null)
                    regularVisual.SetActive(true);
                if (shortcutVisual != null)
                    shortcutVisual.SetActive(false);
            }

            // forward to other handlers
            return false;
        }
    }
}
