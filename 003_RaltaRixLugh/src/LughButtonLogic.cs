/*
 * Turns per-frame button flags into activate, deactivate and trigger calls on an ILughEventSystem,
 * and counts multi-clicks for each button. Each frame an input module clears the events, ORs in
 * fresh PRESS/HELD/RELEASE flags through UpdateButton(s), then calls ProcessButton(s), and finally
 * calls EndOfFrame. Per-button state lives in states, and only one button, activeId, is treated as
 * the active press at a time. Broadcast buttons send events with a null target, while focus
 * buttons send them to the handler found from the system's focus or target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh {
	/// <summary>
	/// Per-button record: target is the handler of a press still held, and clickTime/clickCount
	/// drive multi-click detection.
	/// </summary>
	public class LughButtonStateStore {
        public GameObject target;
        /// <summary>
        /// The handler of the last press, kept after its release so the next press can count on.
        /// </summary>
        public GameObject lastTarget;
		public  float    clickTime;
		public  int      clickCount;
    }

    public class LughButtonLogic {
        public float            multiClickTimeout;
        public ILughInputModule module;

        public Vector2 position;

        /// <summary>
        /// Pending flags per action for the current frame. RunIf clears a flag only when its
        /// processor returns true.
        /// </summary>
        readonly Dictionary<string, ButtonEventFlags> events = new Dictionary<string, ButtonEventFlags>();
        readonly Dictionary<string, LughButtonStateStore> states = new Dictionary<string, LughButtonStateStore>();

        /// <summary>
        /// The button whose press is in progress. HOLD and RELEASE act only on this id.
        /// </summary>
        string activeId;

        /// <summary>
        /// Set by a release so that activeId is cleared in EndOfFrame, not in the middle of the
        /// frame's processing.
        /// </summary>
        bool clearActiveButton;

        /// <summary>
        /// True while any focus press accepted by Activate is unreleased. Broadcast presses store a
        /// null target, so they never count here.
        /// </summary>
        public bool IsAnyPressed() {
            bool state = false;

            foreach (var id in states.Keys) {
                state |= states[id].target != null;
            }

            return state;
        }

        /// <summary>
        /// Returns true when the press was handled, which clears its PRESS flag. A focus press with
        /// no LughActiveEvent handler under the focus returns false before the click timing is
        /// touched, so a missed press does not affect multi-click counting.
        /// </summary>
        bool ProcessPress(ILughEventSystem system, string buttonId, bool broadcast) {
            var state = states.ForceGet(buttonId, () => new LughButtonStateStore());

            var incomingTarget = broadcast ? null : LughEventDispatcher.GetHandler<LughActiveEvent>(system.focus);
            var incomingFocus = broadcast ? null : system.focus;

            // Pressing a different handler than last time restarts the click count, even inside
            // the timeout.
            var isStateChange = incomingTarget != state.lastTarget;

            // Basic button press must have a valid target
            if (!broadcast && incomingTarget == null) {
                return false;
            }

            var timeDelta = Time.unscaledTime - state.clickTime;

            // Example with multiClickTimeout 0.3: a press at 10.0, then one at 10.2 on the same
            // handler, gives delta 0.2 and count 2; a press at 10.5 gives delta 0.3, which is not
            // below 0.3, so the count resets to 1. A clickTime of 0 means no earlier click.
            var multiClickIsInTimeout = state.clickTime != 0 && timeDelta < multiClickTimeout;
            state.clickCount =  multiClickIsInTimeout && !isStateChange ? state.clickCount + 1 : 1;
            state.clickTime  =  Time.unscaledTime;
            state.lastTarget =  incomingTarget;

            // Broadcast presses become active without an Activate call and keep a null target.
            if (broadcast) {
                state.target =  null;
                activeId     =  buttonId;
                return true;
            }

            var result = system.Activate(module, incomingFocus, buttonId, state.clickCount, position);

            // A refused Activate leaves target null, so the button does not count as pressed and
            // does not become active.
            state.target = result ? incomingTarget : null;

            if (result) {
                activeId = buttonId;
            }

            return result;
        }

        /// <summary>
        /// While the active button is held, Activate is re-sent each frame as long as the handler
        /// under system.target is unchanged. If the pointer has moved to another handler,
        /// Deactivate is sent instead. The target is not replaced, so returning to the original
        /// handler resumes activation. Holds of other buttons return false.
        /// </summary>
        bool ProcessHold(ILughEventSystem system, string buttonId, bool broadcast) {
            if (broadcast) return true;

            if (activeId != null && activeId == buttonId) {
                var state = states.ForceGet(buttonId, () => new LughButtonStateStore());

                var currentTarget = LughEventDispatcher.GetHandler<LughActiveEvent>(system.target);

                // Look for change to target object
                if (currentTarget != state.target) {
                    system.Deactivate(module, state.target, buttonId, state.clickCount);
                }

                if(currentTarget == state.target) {
                    system.Activate(module, state.target, buttonId, state.clickCount, position);
                }

                return true;
            }

            return false;
        }

        bool ProcessRelease(ILughEventSystem system, string buttonId, bool broadcast) {
            if (activeId != buttonId) {
                // With no active press of this button, returning true clears RELEASE without
                // sending any events.
                return true;
            }

            var state = states.ForceGet(buttonId, () => new LughButtonStateStore());

            var currentTarget   = broadcast ? null : LughEventDispatcher.GetHandler<LughActiveEvent>(system.target);
            var currentSelected = broadcast ? null : system.target;

            // Compares the handler now under the target with the handler that was pressed. A
            // release over a different handler counts as a change.
            var isStateChange = currentTarget != state.target;

            // The pressed handler is always deactivated first, whether or not a trigger follows.
            system.Deactivate(module, state.target, buttonId, state.clickCount);

            var wasTriggered = false;

            if (broadcast) {
                wasTriggered = system.Trigger(module, null, buttonId, state.clickCount, position);
            }

            // A focus release triggers only over the same handler it was pressed on, and only when
            // a target exists. This lets the user cancel a click by moving off the control before
            // releasing.
            if (!broadcast && !isStateChange && currentSelected != null) {
                wasTriggered = system.Trigger(module, currentSelected, buttonId, state.clickCount, position);
            }

            state.target       = null;
            // Deferred clear: activeId stays set until EndOfFrame.
            clearActiveButton = true;

            // Don't leave active control without refreshing focus
            if (isStateChange) {
                system.SignalFocusRefresh();
            }

            // RELEASE stays flagged unless a trigger was accepted.
            return wasTriggered;
        }

        /// <summary>
        /// Deactivates an unreleased press and clears activeId at once, unlike a normal release.
        /// Buttons with no state, or whose press was not accepted, are ignored.
        /// </summary>
        public void CancelState(ILughEventSystem system, string buttonId, bool broadcast) {
            if (!states.TryGetValue(buttonId, out var state) || state.target == null) {
                return;
            }

            var target = broadcast ? null : state.target;
            system.Deactivate(module, target, buttonId, state.clickCount);
            state.target = null;
            activeId     = null;
        }

        public void EndOfFrame() {
            if (clearActiveButton) {
                activeId = null;
            }
            
            clearActiveButton = false;
        }

        /// <summary>
        /// Cancels and then forgets each listed button, which also drops its click history.
        /// </summary>
        public void Cancel(ILughEventSystem system, IEnumerable<string> actions, bool broadcast) {
            foreach (var action in actions) {
                CancelState(system, action, broadcast);
                states.Remove(action);
            }
        }

        public void ClearState() {
            events.Clear();
            states.Clear();
        }

        public void ClearEvents() {
            events.Clear();
        }

        public void UpdateButtons(IEnumerable<string> actionIds, System.Func<string, ButtonEventFlags> evaluator) {
            actionIds.ForEach(a => UpdateButton(a, evaluator));
        }

        /// <summary>
        /// ORs the evaluator's flags into any flags already recorded for the action this frame.
        /// </summary>
        public void UpdateButton(string actionId, System.Func<string, ButtonEventFlags> evaluator) {
            events.ForceSet(actionId, events.ForceGet(actionId) | evaluator(actionId));
        }

        public void ProcessButtons(ILughEventSystem system, List<string> actionIds, bool broadcast) {
            actionIds.ForEach(id => ProcessButton(system, id, broadcast));
        }

        /// <summary>
        /// Press, hold and release run in that order, so a button pressed and released in one frame
        /// is activated before it is released.
        /// </summary>
        public void ProcessButton(ILughEventSystem system, string actionId, bool broadcast) {
            RunIf(actionId, ButtonEventFlags.PRESS,   id => ProcessPress(system, id, broadcast));
            RunIf(actionId, ButtonEventFlags.HELD,    id => ProcessHold(system, id, broadcast));
            RunIf(actionId, ButtonEventFlags.RELEASE, id => ProcessRelease(system, id, broadcast));
        }

        /// <summary>
        /// The action must already have an entry from UpdateButton before this is called.
        /// </summary>
        void RunIf(string actionId, ButtonEventFlags flag, System.Func<string, bool> processor) {
            if (events[actionId].IsSet(flag) && processor(actionId)) {
                events[actionId] &= ~flag;
            }
        }
    }
}
