/*
 * Keeps a stack of open panels, each paired with the panel it was requested with, alongside a
 * matching stack of init actions. Stack takes input away from the current top, gets or
 * instantiates the new panel, pushes it, runs its init, forces it closed, then opens it. Destack
 * only acts on the top entry: it pops it, closes it, destroys spawned copies once the close
 * completes, and gives input back to the new top if that panel is fully open. onEnter and onExit
 * fire as the stack goes from empty to non-empty and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace RaltaRix.Lugh {
    public class LughPanelStacker: MonoBehaviour {
        /// <summary>
        /// PREFAB instantiates a fresh copy under spawnRoot, or under this transform, on every
        /// Stack; INSTANCE opens the given panel itself.
        /// </summary>
        public enum Mode {
            PREFAB,
            INSTANCE
        }

        [FormerlySerializedAs("mode")]
        public Mode defaultMode;
        
        /// <summary>
        /// prefab holds the argument given to Stack. In INSTANCE mode it equals instance, and
        /// Destack uses that equality to decide whether to destroy the panel.
        /// </summary>
        readonly Stack<(LughPanel instance, LughPanel prefab)> windowStack = new Stack<(LughPanel, LughPanel)>();
        /// <summary>
        /// Pushed and popped together with windowStack, so both stacks always have the same depth.
        /// </summary>
        readonly Stack<Action> initStack = new Stack<Action>();
        public int depth => windowStack.Count;

        public RectTransform spawnRoot;

        [Space]
        public UnityEvent onEnter;
        public WindowEvent onStack;
        public WindowEvent onDestack;
        public UnityEvent onExit;

        [Serializable]
        public class WindowEvent: UnityEvent<LughPanel> {}
        
        [Header("Debug")]
        public LughPanel currentInstance;
        public LughPanel currentPrefab;

        /// <summary>
        /// Tracks only currentInstance, which after a Destack is the panel being closed rather than
        /// the new top.
        /// </summary>
        public bool isInTransition => currentInstance != null && currentInstance.state != LughPanel.State.OPENED && currentInstance.state != LughPanel.State.CLOSED;

        /// <summary>
        /// A panel matches either as the spawned instance or as the prefab it came from. The
        /// non-recursive check looks only at the top entry; an empty stack or a null panel gives
        /// false.
        /// </summary>
        public bool IsIn(LughPanel refPanel, bool recursive = false) {
            if(refPanel == null || windowStack.Count <= 0) 
                return false;
            
            return recursive 
                ? windowStack.Any(t => refPanel == t.instance || refPanel == t.prefab)
                : refPanel == windowStack.Peek().instance || refPanel == windowStack.Peek().prefab;
        }

        public LughPanel Stack(LughPanel panel, bool instant, Action init = null) {
            return Stack(panel, instant, defaultMode, init);
        }
        
        public LughPanel Stack(LughPanel panel, bool instant, Mode mode, Action init = null) {
            // A null panel passes through GetInstance unchanged, so nothing is pushed and null is
            // returned.
            var newInstance = GetInstance(panel, mode);
            
            // No panel to stack
            if(newInstance == null)
                return null;
            
            // We are entering the stack from scratch
            if(windowStack.Count == 0)
                onEnter.Invoke();

            // The panel underneath loses input while another sits above it. One still opening is
            // first snapped open, so the end of its open cannot give it input back.
            if(windowStack.Count > 0) {
                var below = windowStack.Peek().instance;
                if(below.state == LughPanel.State.OPENING)
                    below.Open(true);
                below.interactable = false;
            }

            // The pushed pair records the original argument, so IsIn can still find the panel by
            // its prefab later.
            windowStack.Push((newInstance, panel));
            initStack.Push(init);
            currentInstance = newInstance;

            // The open at the end sets this back to true when it completes, so the new panel stays
            // unusable until it is fully open.
            newInstance.interactable = false;
            init?.Invoke();
            
            // A panel that is not CLOSED, such as an INSTANCE-mode panel already on screen, is
            // snapped closed so the open below always starts from CLOSED and fires its events.
            if(newInstance.state != LughPanel.State.CLOSED)
                newInstance.Close(true);
            
            newInstance.Open(instant, null);
            onStack?.Invoke(newInstance);
            return newInstance;
        }

        /// <summary>
        /// Each pass hands Destack the current top, which always matches, so each pass pops one
        /// entry and the loop ends when the stack is empty.
        /// </summary>
        public void DestackAll(bool instant = false) {
            while(windowStack.Count > 0) 
                Destack(windowStack.Peek().instance, instant);
        }

        public void DestackTopmost(bool instant = false) {
            if(windowStack.Count > 0)
                Destack(windowStack.Peek().instance, instant);
        }
        
        /// <summary>
        /// Ignored unless the given panel is the current top, so panels below cannot be removed out
        /// of order.
        /// </summary>
        public void Destack(LughPanel instance, bool instant = false) {
            if(windowStack.Count == 0 || windowStack.Peek().instance != instance)
                return;
            
            var t = windowStack.Pop();
            initStack.Pop();
            // currentInstance now refers to the panel being closed, so isInTransition reports its
            // close.
            currentInstance = t.instance;

            if(windowStack.Count == 0)
                onExit.Invoke();
            
            t.instance.interactable = false;
            // Whether to destroy the panel depends on how it was stacked, not on the current
            // defaultMode. The callback runs when the close completes, which is immediate for an
            // instant close.
            t.instance.Close(instant, p => {
                DisposeOf(p, t.instance == t.prefab ? Mode.INSTANCE : Mode.PREFAB); 
            });
            
            onDestack?.Invoke(instance);
            
            if(windowStack.Count > 0) {
                var st = windowStack.Peek();
                var sact = initStack.Peek();
                // The new top gets input back only if it is fully OPENED. Stack snapped it open
                // when it was covered, so in practice it usually is.
                st.instance.interactable = st.instance.state == LughPanel.State.OPENED;
            }
        }

        void Update() {
            if(windowStack.Count == 0)
                return;
            
            var st = windowStack.Peek();
            var sact = initStack.Peek();
        }
        
        /// <summary>
        /// In INSTANCE mode, or for a null panel, the argument is returned as is; otherwise a copy
        /// is made under spawnRoot, falling back to this transform.
        /// </summary>
        LughPanel GetInstance(LughPanel panel, Mode mode) {
            if(mode == Mode.INSTANCE || panel == null)
                return panel;
            
            return Instantiate(panel, spawnRoot != null ? spawnRoot : transform);
        }

        void DisposeOf(LughPanel instance, Mode mode) {
            if(mode == Mode.INSTANCE || instance == null)
                return;
            
            Destroy(instance.gameObject);
        }
    }
}
