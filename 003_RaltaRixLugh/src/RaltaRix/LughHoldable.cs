/*
 * Turns active-state events from a Lugh interactable into a press-and-hold gesture. Handle records
 * presses and releases. Update runs on unscaled time: it first waits out an optional delay, then
 * starts the hold (onHold, optional state flag, progress 0) and counts a completion timer down,
 * reporting progress and firing onComplete at zero. A release before the delay elapses counts as a
 * tap and fires nothing; a later release cancels any partial completion, clears the state and
 * fires onRelease.
 */
using UnityEngine;
using UnityEngine.Events;
using RaltaRix.Lugh;

namespace RaltaRix
{
    public class LughHoldable : MonoBehaviour, ILughEventHandler<LughActiveEvent>
    {
        #region Events
        [System.Serializable]
        public class HoldProgressEvent : UnityEvent<float> { }
        #endregion

        #region References
        // References
        [SerializeField] ILughInteractableProxy _interactable;
        #endregion

        #region Inherited Properties
        public ILughInteractable interactable
        {
            get { return _interactable.value; }
            set { this._interactable.value = value; }
        }
        #endregion

        #region Properties
        public bool isHeld { get; private set; }
        #endregion

        #region Settings
        [Space]
        public bool repeatable = false;

        [Hidden] public bool useDelay;
        [ToggledAttribute("useDelay")] public float delay = 0.1f;

        [Hidden] public bool useCompletion = true;
        [ToggledAttribute("useCompletion")] public float completion = 1.0f;

        [Space, Hidden] public bool useSetState = false;
        [ToggledAttribute("useSetState")] public string setState = "held";
        #endregion

        #region Behaviour
        // Events
        [Space] public UnityEvent onHold;
        public UnityEvent onRelease;

        [Space] public HoldProgressEvent onProgress;
        public UnityEvent onComplete;
        public UnityEvent onCancel;

        // Properties
        bool isPressed = false;

        // Internal data
        float delayTimer = 0.0f;
        float completionTimer = 0.0f;
        #endregion

        #region Behaviour - Unity's
        void Start()
        {
            // Starts progress listeners at empty before any press.
            onProgress.Invoke(0.0f);
        }

        void Update()
        {
            if (!isPressed)
                return;

            // Prevent firing if release hasn't been registered long enough
            if (delayTimer > 0.0f)
            {
                // Unscaled time keeps holds running while Time.timeScale is zero.
                this.delayTimer = Mathf.Max(0.0f, delayTimer - Time.unscaledDeltaTime);

                if (delayTimer > 0.0f)
                    return;
            }

            // On Hold start
            if (!isHeld)
            {
                isHeld = true;
                onHold.Invoke();

                if (useSetState)
                    this.interactable.SetState(setState, true);

                onProgress.Invoke(0.0f);

                // With completion 0, the timer stays at zero, and neither progress updates nor
                // onComplete follow.
                if (useCompletion)
                    this.completionTimer = completion;
            }

            // Process completion
            if (completionTimer > 0.0f)
            {
                this.completionTimer = Mathf.Max(0.0f, completionTimer - Time.unscaledDeltaTime);

                // Progress is the elapsed fraction: with completion 2 and 0.5 s left, it reports 1
                // − 0.5 / 2 = 0.75.
                onProgress.Invoke(1.0f - completionTimer / completion);

                if (completionTimer > 0.0f)
                    return;

                onComplete.Invoke();

                // Without repeatable, the timer stays at zero, so onComplete fires once per hold
                // until release.
                if (repeatable)
                    this.completionTimer = completion;
            }
        }
        #endregion

        #region Behaviour
        public bool Handle(LughActiveEvent eventData)
        {
            // Presses are ignored while the interactable is locked; a release still ends the hold.
            if (eventData.state && this.interactable.interactionLock.locked)
                return false;

            // The button logic repeats the state every held frame; only a change starts or ends
            // a hold.
            if (this.isPressed == eventData.state)
                return true;

            this.isPressed = eventData.state;

            // Possible new hold attempt
            if (eventData.state)
            {
                // With useDelay off, the timer stays zero and the hold starts on the next Update.
                if (this.useDelay)
                    this.delayTimer = delay;
            }
            // May be releasing
            else
            {
                // Was pressed only for a moment
                if (delayTimer > 0.0f)
                {
                    this.delayTimer = 0.0f;
                    return true;
                }

                // Cancel only if there is input held and completion was started already (showing semi-progress)
                if (useCompletion && completionTimer > 0.0f)
                    onCancel.Invoke();

                if (useSetState)
                    this.interactable.SetState(setState, false);

                // Reset only after the cancel check, which needs the remaining time.
                this.completionTimer = 0.0f;
                this.isHeld = false;

                onProgress.Invoke(0.0f);
                onRelease.Invoke();
            }

            return true;
        }
        #endregion
    }
}
