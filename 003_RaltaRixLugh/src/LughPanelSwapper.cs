/*
 * Shows one panel at a time from a set: each SwapTo closes the previous panel and opens the next.
 * In PREFAB mode every swap instantiates a fresh copy under this transform, and copies are
 * destroyed once their close finishes; in INSTANCE mode the given panels are reused. The component
 * keeps the current and previous panel. A chained, transitioned swap runs a coroutine that waits
 * for the previous panel to close before opening the new one. On disable, it snaps the current
 * panel open and the previous one closed, so a later enable does not find half-finished
 * transitions.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh {
    public class LughPanelSwapper: MonoBehaviour {
        public enum Mode {
            INSTANCE,
            PREFAB
        }

        public Mode mode;

        /// <summary>
        /// In PREFAB mode this returns the prefab rather than the live copy, so SwapTo can compare
        /// it with its argument and skip spawning a duplicate of the panel already shown.
        /// </summary>
        public LughPanel currentPanel {
            get {
                if(mode == Mode.PREFAB)
                    return currentPrefab;
                return currentInstance;
            }
        }

        public LughPanel previousPanel {
             get {
                 if(mode == Mode.PREFAB)
                     return previousPrefab;
                 return previousInstance;
             }
        }

        public LughPanel startOn;
        /// <summary>
        /// When set, every enable jumps instantly back to startOn. The jump is skipped if startOn
        /// is already current.
        /// </summary>
        public bool resetOnEnable;
        
        [Space]
        public UnityEvent onSwap;

        [SerializeField, Header("Debug")] LughPanel currentInstance;
        [SerializeField] LughPanel currentPrefab;
        [SerializeField] LughPanel previousPrefab;
        [SerializeField] bool showLifecycle;
        [SerializeField] bool pauseOnSwap;

        /// <summary>
        /// The panel left over from the previous swap. The next swap closes it instantly and
        /// disposes of it before it is replaced.
        /// </summary>
        LughPanel previousInstance;
        Coroutine coroutine;

        public bool isInTransition => currentInstance != null && currentInstance.state != LughPanel.State.OPENED && currentInstance.state != LughPanel.State.CLOSED;

        void OnEnable() {
            if(resetOnEnable && startOn != null)
                SwapTo(startOn, true, false);
       }

       void OnDisable() {
            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle)
                Debug.Log($"[UI] [{gameObject.name}] GuiPanelSet: Disable");
            // ReSharper restore HeuristicUnreachableCode

            if(currentInstance != null && currentInstance.state != LughPanel.State.OPENED)
                currentInstance.Open(true, null);
            
            // Only closed when it is a different panel from the current one, so a panel is never
            // both snapped open and snapped closed here.
            if(previousInstance != currentInstance && previousInstance != null && previousInstance.state != LughPanel.State.CLOSED)
                previousInstance.Close(true, null);
        }

        /// <summary>
        /// A swap to the panel that is already current returns at once, without reopening it.
        /// </summary>
        public void SwapTo(LughPanel panel, bool instant, bool chained) {
            #pragma warning disable CS0162
            // ReSharper disable HeuristicUnreachableCode
            if(showLifecycle)
                Debug.Log($"[UI] [{gameObject.name}] GuiPanelSet: Swap to {panel?.name} (instant:{instant})");
            // ReSharper restore HeuristicUnreachableCode

            // No change of state please
            if(panel == currentPanel) 
                return;

            // In PREFAB mode this shifts currentPrefab into previousPrefab and spawns a copy
            // before the checks below run.
            var newInstance = GetInstance(panel);
            
            // Swapping to nothing?
            if(newInstance == null) { 
                // Swapping to null first snaps the older previous panel closed and disposes of it.
                // The current panel then becomes previous and closes using the caller's instant
                // flag, and nothing is left current.
                previousInstance?.Close(true, p => DisposeOf(p));
                previousInstance = currentInstance;
                previousInstance?.Close(instant, p => DisposeOf(p));
                
                currentInstance = null;
                currentPrefab = null;
                
                onSwap?.Invoke();
                return;
            }

            // Second click on same panel?
            if(currentInstance == newInstance) {
                // If it was already visible, this has no effect.
                currentInstance.Open(instant, null);
                return;
            }
            
            // New panel
            if(previousInstance != null) 
                previousInstance.Close(true, p => DisposeOf(p));
            
            // From here on, the previous panel is the one being replaced and the current panel is
            // the new instance.
            previousInstance = currentInstance;
            currentInstance = newInstance;
            
            onSwap?.Invoke();
            
            // Chained means that the current panel won't open until the previous panel has closed.
            // We don't want this to happen with an instant swap, because the timing would be off
            if(!instant && chained) {
                if(coroutine != null) 
                    StopCoroutine(coroutine);
                
                // The coroutine handle is kept so that the next chained swap can stop this one
                // before it opens a panel that is no longer wanted.
                coroutine = StartCoroutine(Chain());
                return;
            }
               
            // This is the normal way to swap panels
            if(previousInstance != null) 
                previousInstance.Close(instant, p => DisposeOf(p));
            
            // For an unchained swap, the close above and this open start in the same frame, so the
            // two transitions overlap.
            currentInstance.Open(instant, null);
        }

        /// <summary>
        /// Reads previousInstance and currentInstance when it runs, not when the swap started. If
        /// the previous panel is already closing, the close request is dropped, and the loop still
        /// waits until it reaches CLOSED.
        /// </summary>
        IEnumerator Chain() {
            // Close the first
            if(previousInstance != null)
                previousInstance.Close(false, p => DisposeOf(p));
            
            // Wait for it to close
            while(previousInstance != null && previousInstance.state != LughPanel.State.CLOSED) 
                yield return null;
            
            // Then open the second
            currentInstance.Open(false, null);
        }
        
        public void TransitionSwapTo(LughPanel panel) {
            SwapTo(panel, false, true);
        }
        
        /// <summary>
        /// Passes chained as true, but SwapTo ignores chaining for instant swaps, so this behaves
        /// as a plain instant swap.
        /// </summary>
        public void InstantSwapTo(LughPanel panel) {
            SwapTo(panel, true, true);
        }

        LughPanel GetInstance(LughPanel panel) {
            if(mode == Mode.INSTANCE || panel == null)
                return panel;
            
            previousPrefab = currentPrefab;
            currentPrefab = panel;
            
            return Instantiate(panel, transform);
        }

        /// <summary>
        /// Only PREFAB-mode copies are destroyed; in INSTANCE mode the panels stay in the scene to
        /// be reused.
        /// </summary>
        void DisposeOf(LughPanel instance) {
            if(mode == Mode.INSTANCE || instance == null)
                return;
            
            Destroy(instance.gameObject);
        }
    }
}
