/*
 * TransitionFx defines an open and close effect that can run instantly or over time and reports
 * whether it is still running; SetState picks Open or Close from a bool. TimelineFx implements it
 * with a PlayableDirector that plays one PlayableAsset for opening and another for closing, and
 * reports a transition while the director is playing. An instant request jumps to the end of the
 * asset and evaluates it once; otherwise the asset plays from time zero. If the matching asset is
 * missing, the call does nothing.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace RaltaRix.Lugh {
    public abstract class TransitionFx: MonoBehaviour {
        public abstract bool inTransition { get; }
        
        public abstract void Open(bool instant = false);
        public abstract void Close(bool instant = false);
        public void SetState(bool open, bool instant = false) {
            if(open)
                Open(instant);
            else
                Close(instant);
        }
    }
    
    /// <summary>
    /// Guarantees that a PlayableDirector exists on the same GameObject, so Reset can find one to
    /// assign.
    /// </summary>
    [RequireComponent(typeof(PlayableDirector))]
    public class TimelineFx: TransitionFx {
        public PlayableDirector director;
        
        public PlayableAsset open;
        public PlayableAsset close;

        [Space]
        public bool debug;
        
        /// <summary>
        /// Called by the editor when the component is added or reset; it fills in the director
        /// automatically.
        /// </summary>
        void Reset() {
            director = GetComponent<PlayableDirector>();
        }

        public override bool inTransition => director.state == PlayState.Playing;

        /// <summary>
        /// The log handlers are attached only if debug is on when Awake runs; turning debug on
        /// later adds just the per-frame log in Update.
        /// </summary>
        void Awake() {
            if(debug) {
                director.played += d => Debug.Log($"PlayableDirector {d.name}: Played event");
                director.stopped += d => Debug.Log($"PlayableDirector {d.name}: Stopped event");
                director.paused += d => Debug.Log($"PlayableDirector {d.name}: Paused event");
            }
        }

        void Update() {
            if(debug)
                Debug.Log($"PlayableDirector {director.name}: {director.state} / {director.time}s");
        }

        /// <summary>
        /// Stopping first discards whatever asset was playing, so a close cut short by an open does
        /// not keep running underneath it.
        /// </summary>
        public override void Open(bool instant = false) {
            if(open == null)
                return;
            
            director.Stop(); // Forced stopped on animation change prevents erratic transitions
            director.playableAsset = open;
            // The asset is assigned before duration is read, so an instant request jumps to the
            // end of the open asset, not the previous one.
            director.time = instant ? director.duration : 0.0f;
            
            if(instant) {
                // Evaluate applies the final frame without playing, then Stop leaves the director
                // idle, so inTransition is false right away.
                director.Evaluate();
                director.Stop();
                if(debug)
                    Debug.Log($"PlayableDirector {director.name}: Open -> Evaluating {director.playableAsset.name} ({director.state} / {director.time}s + / {gameObject.activeInHierarchy})");
            } else {
                // Evaluating at time zero applies the starting pose at once, before Play begins
                // advancing time.
                director.Evaluate();
                director.Play();
                if(debug)
                    Debug.Log($"PlayableDirector {director.name}: Open -> Playing {director.playableAsset.name} ({director.state} / {director.time}s + / {gameObject.activeInHierarchy})");
            }
        }

        /// <summary>
        /// Mirrors Open with the close asset: the same stop, assign, set time, then
        /// evaluate-and-stop or evaluate-and-play order.
        /// </summary>
        public override void Close(bool instant = false) {
            if(close == null)
                return;
            
            director.Stop(); // Forced stopped on animation change prevents erratic transitions
            director.playableAsset = close;
            director.time = instant ? director.duration : 0.0f;
            
            if(instant) {
                director.Evaluate();
                director.Stop();
                if(debug) 
                    Debug.Log($"PlayableDirector {director.name}: Close -> Evaluating {director.playableAsset.name} ({director.state} / {director.time}s + / {gameObject.activeInHierarchy})");
            } else {
                director.Evaluate();
                director.Play();
                if(debug) 
                    Debug.Log($"PlayableDirector {director.name}: Close -> Playing {director.playableAsset.name} ({director.state} / {director.time}s + / {gameObject.activeInHierarchy} / {director.playableGraph.IsPlaying()})");
            }
        }
    }
}
