/*
 * Sends drag source events for pointer buttons. On the first held frame it captures the current
 * target as activeControl and sends a priming LughDragSrcEvent. While the dispatch keeps returning
 * true, each later held frame sends a hold event to that same control. A release sends a final
 * event with state false and resets everything. The owning module sets position and target and
 * fills the events before calling ProcessButtons.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh {
    public class LughDragLogic {
        /// <summary>
        /// Captured on the first held frame. While it is set, later holds go to it no matter what
        /// is under the pointer.
        /// </summary>
        public GameObject activeControl { get; private set; }

        public Vector2    position;
        public GameObject target;

        readonly Dictionary<string, ButtonEventFlags> events = new Dictionary<string, ButtonEventFlags>();

        /// <summary>
        /// Holds the result of the last LineDispatch. Once false, no more hold or release events
        /// are sent for this drag.
        /// </summary>
        bool dragging;

        public void ProcessHold(ILughEventSystem system, string actionId) {
            if (activeControl == null) {
                activeControl = target;

                var primeEvent = new LughDragSrcEvent {
                    state    = true,
                    action   = actionId,
                    position = position,
                    valid    = false
                };

                // activeControl stays set even if nothing accepts the priming event, so a refused
                // drag is not retried until release.
                dragging = LughEventDispatcher.LineDispatch(target, primeEvent);
            } else {
                if (dragging) {
                    var holdEvent = new LughDragSrcEvent {
                        state    = true,
                        action   = actionId,
                        position = position,
                        valid    = false
                    };

                    dragging = LughEventDispatcher.LineDispatch(activeControl, holdEvent);
                }
            }
        }

        /// <summary>
        /// The release event goes only to a drag that is still accepted. State is reset in every
        /// case.
        /// </summary>
        public void ProcessRelease(ILughEventSystem system, string actionId) {
            if (activeControl && dragging) {
                var releaseEvent = new LughDragSrcEvent {
                    state    = false,
                    action   = actionId,
                    position = position,
                    valid    = false
                };

                LughEventDispatcher.LineDispatch(activeControl, releaseEvent);

                activeControl = null;
            }

            activeControl = null;
            dragging      = false;
        }

        public void ClearEvents() {
            events.Clear();
        }

        public void UpdateButtons(IEnumerable<string> actionIds, System.Func<string, ButtonEventFlags> evaluator) {
            actionIds.ForEach(a => UpdateButton(a, evaluator));
        }

        public void UpdateButton(string actionId, System.Func<string, ButtonEventFlags> evaluator) {
            events.ForceSet(actionId, events.ForceGet(actionId) | evaluator(actionId));
        }

        /// <summary>
        /// Unlike the button logic, flags are never cleared here. They last until ClearEvents.
        /// </summary>
        void RunIf(string actionId, ButtonEventFlags flag, System.Action<string> processor) {
            if (events[actionId].IsSet(flag)) {
                processor(actionId);
            }
        }

        public void ProcessButtons(ILughEventSystem system, List<string> actionIds) {
            actionIds.ForEach(id => ProcessButton(system, id));
        }

        public void ProcessButton(ILughEventSystem system, string actionId) {
            RunIf(actionId, ButtonEventFlags.HELD,    id => ProcessHold(system, id));
            RunIf(actionId, ButtonEventFlags.RELEASE, id => ProcessRelease(system, id));
        }
    }
}
