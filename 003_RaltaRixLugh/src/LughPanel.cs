/*
 * Drives one UI panel through CLOSED, OPENING, OPENED and CLOSING, and keeps an optional Animator
 * bool, the CanvasGroup's raycast blocking, the GameObject's active state and the flags sent to
 * LughSystem in step with that state. Every open or close request goes through SetTargetState. It
 * initializes if needed, drops requests that would change nothing, and fires the opening or
 * closing side. It then either finishes at once or starts CoOpen or CoClose. Those coroutines wait
 * in WaitForTransitions until animator layer 0 settles, then set the final state, fire onOpened or
 * onClosed and run the caller's callback. Init must run before the state means anything: Awake and
 * SetTargetState check for it, and the state getter hands Init and the initialized flag to
 * UDP.Get.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh {
    public class LughPanel: MonoBehaviour {
        /// <summary>
        /// Only half of what decides input: UpdateInteractable also requires the panel to be fully
        /// OPENED. Completing any open or close overwrites this flag, so a value set before Open
        /// lasts only until the open finishes.
        /// </summary>
        [SerializeField] bool _interactable = true;
        public bool interactable {
            get { return _interactable; }
            set { UDP.Set(ref _interactable, value, UpdateInteractable); }
        }
        
        /// <summary>
        /// Init maps OPENED to State.OPENED with the GameObject active; CLOSED maps to
        /// State.CLOSED, and the GameObject stays active only if keepActive is set.
        /// </summary>
        public enum StartState {
            CLOSED,
            OPENED
        }
        
        /// <summary>
        /// OPENING and CLOSING last only while a CoOpen or CoClose coroutine is pending; an instant
        /// request passes through them inside a single SetTargetState call.
        /// </summary>
        public enum State {
            CLOSED,
            OPENING,
            OPENED,
            CLOSING
        }
        public CanvasGroup canvasGroup;
        public StartState startState;
        public bool independentPanel;
        
        [Space]
        public Animator animator;
        /// <summary>
        /// Hashed once and shared by all panels. Init and SetAnimState set this animator bool to
        /// the target state.
        /// </summary>
        static readonly int OPENED = Animator.StringToHash("opened");
        
        /// <summary>
        /// Used only by instant requests, which jump straight to the end of these animator states.
        /// </summary>
        static readonly int STATE_OPENED = Animator.StringToHash("Opened");
        static readonly int STATE_CLOSED = Animator.StringToHash("Closed");
        [Tooltip("Keep the panel's GameObject active when closed?")]
        public bool keepActive;
        
        [Space]
        public UnityEvent onInit;
        public UnityEvent onOpen;
        public UnityEvent onOpened;
        public UnityEvent onClose;
        public UnityEvent onClosed;
        
        [SerializeField, Header("Debug")] State _state;
        [SerializeField] bool showLifecycle;
        [SerializeField] bool pauseOnOpen;
        [SerializeField] bool pauseOnClose;
        /// <summary>
        /// The running CoOpen or CoClose, kept so that a newer request can stop it before starting
        /// its own.
        /// </summary>
        Coroutine coroutine;

        public State state {
            get {
                return UDP.Get(() => _state, ref initialized, Init);
            }
            private set {
                _state = value;
            }
        }

        public bool isInTransition {
             get {
                 var s = state;
                 return s == State.OPENING || s == State.CLOSING;
             }
        }

        /// <summary>
        /// The callback runs once the panel reaches OPENED. If the request is dropped because the
        /// panel is already open (or already opening, for a non-instant open), the callback is
        /// never run.
        /// </summary>
        public void Open(bool instant, System.Action<LughPanel> callback = null) {
            SetTargetState(true, instant, callback);
        }

        public void Close(bool instant, System.Action<LughPanel> callback = null) {
            SetTargetState(false, instant, callback);
        }
        
        public void TransitionOpen() {
            SetTargetState(true, false);
        }
        
        public void InstantOpen() {
            SetTargetState(true, true);
        }
        
        public void TransitionClose() {
            SetTargetState(false, false);
        }
        
        public void InstantClose() {
            SetTargetState(false, true);
        }

        /// <summary>
        /// Sent to LughSystem as set when an open begins and as cleared when a close begins;
        /// OnDisable releases them, so they do not outlive a disabled panel.
        /// </summary>
        public MultiTag flags = new MultiTag();
        
        void Awake() {
            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle) 
                Debug.Log($"[UI] [{gameObject.name}] LughPanel: Awake");
            // ReSharper restore HeuristicUnreachableCode
            
            if(!initialized)
                Init();
        }

        protected virtual void OnEnable() {
            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle) 
                Debug.Log($"[UI] [{gameObject.name}] LughPanel: Enable");
                // ReSharper restore HeuristicUnreachableCode
        }

        /// <summary>
        /// Runs on every deactivation, including when a finished close sets the GameObject
        /// inactive.
        /// </summary>
        protected virtual void OnDisable() {
            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle)
                Debug.Log($"[UI] [{gameObject.name}] LughPanel: Disable");
            // ReSharper restore HeuristicUnreachableCode
            LughSystem.ReleaseFlags(this, flags);
        }

        bool initialized;

        /// <summary>
        /// initialized is set before SetActive on purpose. When Init is first reached from
        /// SetTargetState on an object that has never been active, activating it runs Awake, and
        /// Awake must see the flag set or it would call Init again.
        /// </summary>
        protected virtual void Init() {
            onInit.Invoke();
            initialized = true;
            gameObject.SetActive(keepActive || startState == StartState.OPENED);
            
            if(animator != null)
                animator.SetBool(OPENED, startState == StartState.OPENED);
            
            state = startState == StartState.OPENED ? State.OPENED : State.CLOSED;
            UpdateInteractable();
        }

        protected virtual void ProcessOpen() {}

        protected virtual void ProcessClose() {}

        /// <summary>
        /// Example: while OPENING with _interactable true, blocksRaycasts stays false; it only
        /// turns true once the state reaches OPENED. Does nothing when no CanvasGroup is assigned.
        /// </summary>
        void UpdateInteractable() {
            if(canvasGroup == null)
                return;
            
            canvasGroup.blocksRaycasts = state == State.OPENED && _interactable;
        }

        /// <summary>
        /// The single entry point for every open and close, whether instant or transitioned. The
        /// order below matters: dropped requests return before the running coroutine is stopped, so
        /// a dropped request leaves a running transition untouched.
        /// </summary>
        void SetTargetState(bool open, bool instant, System.Action<LughPanel> callback = null) {
            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle) 
                Debug.Log($"[UI] [{gameObject.name}] LughPanel: {(open ? "Open" : "Close")}{(instant ? " - instant" : "")}");
            // ReSharper restore HeuristicUnreachableCode
            
            if(!initialized)
                Init();

            // No change of state; don't waste our time
            if(!instant && open && (state == State.OPENING || state == State.OPENED))
                return;
            // A close is dropped while CLOSING or CLOSED, whether instant or not, so an instant
            // close cannot cut a running close short.
            if(!open && (state == State.CLOSING || state == State.CLOSED))
                return;
            
            // An instant open is dropped only when fully OPENED, so it can complete a running
            // OPENING at once; a transitioned open was already dropped above in both cases.
            if(instant && open && state == State.OPENED)
                return;
            if(!open && state == State.CLOSED)
                return;
            
            // Cut short a transition that is already running
            if(coroutine != null)
                StopCoroutine(coroutine);
            
            // Enter the transitional state
            state = open ? State.OPENING : State.CLOSING;
            
            // Opening activates the GameObject before ProcessOpen and the flags; closing fires
            // onClose first, while the panel is still in its visible state.
            if (open) {
                gameObject.SetActive(true);
                ProcessOpen();
                LughSystem.SetFlags(this, flags, true);
                onOpen?.Invoke();
            } else {
                onClose?.Invoke();
                ProcessClose();
                LughSystem.SetFlags(this, flags, false);
            }
            
            // The animator is told the target before deciding whether to finish now, so it matches
            // even on the instant path.
            SetAnimState(open, instant);
            
            // Apply it at once (and bail if there's nothing more to do)
            if(instant || !gameObject.activeInHierarchy) {
                // Coroutines cannot start on an object that is inactive in the hierarchy, which
                // can happen here if a parent is inactive, so that case completes like an instant
                // request.
                state = open ? State.OPENED : State.CLOSED;
                interactable = open;
                UpdateInteractable();
                
                if(open)
                    onOpened?.Invoke();
                else
                    onClosed?.Invoke();
                
                // Closed panels are deactivated unless keepActive is set; the callback runs after
                // this.
                gameObject.SetActive(keepActive || open);
                callback?.Invoke(this);
                return;
            }

            // If we expect a transition, activate and wait for the transition
            gameObject.SetActive(true);
            
            // Reached only for transitioned requests on an active object; the state stays OPENING
            // or CLOSING until the coroutine finishes.
            if(open) 
                coroutine = StartCoroutine(CoOpen(callback));
            else 
                coroutine = StartCoroutine(CoClose(callback));
        }

        /// <summary>
        /// Skipped when there is no animator or it is disabled. Update(0f) makes the animator act
        /// on the bool in the same frame. For instant requests, Play at normalized time 1 jumps to
        /// the end of the Opened or Closed state, and a second Update applies that pose.
        /// </summary>
        void SetAnimState(bool open, bool instant) {
            if(animator == null || !animator.enabled)
                return;
            
            animator.SetBool(OPENED, open);
            animator.Update(0f);
                        
            if(!instant) 
                return;
            
            animator.Play(open ? STATE_OPENED : STATE_CLOSED, -1, 1f);
            animator.Update(0f);
        }
        
        System.Collections.IEnumerator CoOpen(System.Action<LughPanel> callback) {
            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle) 
                Debug.Log($"[UI] [{gameObject.name}] LughPanel: Opening");
            // ReSharper restore HeuristicUnreachableCode
            
            yield return StartCoroutine(WaitForTransitions());

            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle) 
                Debug.Log($"[UI] [{gameObject.name}] LughPanel: Opened");
            // ReSharper restore HeuristicUnreachableCode
            
            state = State.OPENED;
            // Input comes back only here, after the animation has settled, never while OPENING.
            interactable = true;
            UpdateInteractable();
            
            onOpened?.Invoke();
            callback?.Invoke(this);
        }
        
        /// <summary>
        /// Input is removed at the very start of a close. The state goes to CLOSED only after the
        /// wait, so isInTransition stays true until then.
        /// </summary>
        System.Collections.IEnumerator CoClose(System.Action<LughPanel> callback) {
            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle) 
                Debug.Log($"[UI] [{gameObject.name}] LughPanel: Closing");
            // ReSharper restore HeuristicUnreachableCode
            
            interactable = false;
            UpdateInteractable();

            // Together with the frame WaitForTransitions skips, at least two frames pass before
            // the animator is polled.
            yield return null;
            yield return StartCoroutine(WaitForTransitions());

            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle) 
                Debug.Log($"[UI] [{gameObject.name}] LughPanel: Closed");
            // ReSharper restore HeuristicUnreachableCode
            
            state = State.CLOSED;

            // Deactivation happens before onClosed and the callback, so handlers see the panel
            // already inactive unless keepActive is set.
            gameObject.SetActive(keepActive);
            onClosed?.Invoke();
            callback?.Invoke(this);
        }
        
        /// <summary>
        /// Returns at once when there is no usable animator. Otherwise it polls layer 0 every frame
        /// until it is not in a transition and the current state's normalized time is past 0.99.
        /// Example: a 0.5 s state at 60 fps passes 0.99 (0.495 s) after about 30 frames.
        /// </summary>
        System.Collections.IEnumerator WaitForTransitions() {
            if(animator == null || !animator.enabled)
                yield break;
            
            // Wait a tick for the animation to respond
            yield return null;
            
            var inProgress = true;
            while(inProgress) {
                var animState = animator.GetCurrentAnimatorStateInfo(0);
                // The 0.99 threshold means a state never has to hit exactly 1.0. A looping state
                // also ends the wait, because its normalized time keeps growing past 1.
                inProgress = animator.IsInTransition(0) || animState.normalizedTime <= 0.99f;
                yield return null;
            }
        }
    }
}
