/*
 * Drives UI selection and button events from gamepad input. Each Process call copies the inspector
 * settings into a LughSelectLogic and a LughButtonLogic, reads this frame's button flags and stick
 * motion, runs navigation, then runs button presses for focus actions and broadcast actions. Both
 * helpers need module set in OnEnable before Process runs. The module asks to be used when a
 * gamepad button is pressed or an axis is off zero, and it is cancelled when the gamepad
 * disappears or the cursor is locked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh {
    public class LughGamepadModule : MonoBehaviour, ILughInputModule {
        [SerializeField] ILughInputSourceProxy _input = new ILughInputSourceProxy();
        [SerializeField] SingleTag controlScheme = new SingleTag();

        public ILughInputSource input {
            set => _input.value = value;
            get => _input.value;
        }

        [Space]
        public string horizontalAxis = "Horizontal";
        public string verticalAxis = "Vertical";

        /// <summary>
        /// These three values are copied into selectLogic on every Process, so changes made at
        /// runtime take effect on the next frame.
        /// </summary>
        public float axisDeadZone = 0.6f;
        public float axisRepeatDelay = 0.5f;
        public float axisRepeatFrequency = 10.0f;

        [Space]
        public List<string> focusActions;
        public List<string> broadcastActions;

        [Space]
        public float multiClickTimeout = 0.3f;

        [Header("Debug")] public bool logOperations;

        readonly LughSelectLogic selectLogic = new LughSelectLogic();
        readonly LughButtonLogic buttonLogic = new LughButtonLogic();

        /// <summary>
        /// Reset in LateUpdate. It is the flag Guard.IsRaised tests before Process does any work.
        /// </summary>
        bool frameReentry;
        bool wasMoving;
        bool isMoving;
        Vector2 navMotion;

        protected virtual void OnEnable() {
            buttonLogic.module = this;
            selectLogic.module = this;
        }

        protected virtual bool Init(ILughEventSystem system) {
            return true;
        }

        protected void LateUpdate() {
            frameReentry = false;
        }

        // ---------------------
        // ILughInputModule
        // ---------------------

        public bool remoteClientSupport => false;

        public ControlType controlType => ControlType.MOTION;

        string ILughInputModule.name => name;

        SingleTag ILughInputModule.controlScheme => controlScheme;

        bool ILughInputModule.enabled => enabled;

        public virtual bool IsSupported() {
            return true;
        }

        /// <summary>
        /// Any button going down or any axis off zero counts as a request, but only with a gamepad
        /// present and the cursor not locked.
        /// </summary>
        public virtual bool IsRequested() {
            bool state = false;

            foreach (var action in focusActions) {
                state |= input.GetGamepadButtonDown(action);
            }

            foreach (var action in broadcastActions) {
                state |= input.GetGamepadButtonDown(action);
            }

            state |= !Mathf.Approximately(input.GetGamepadAxisRaw(horizontalAxis), 0);
            state |= !Mathf.Approximately(input.GetGamepadAxisRaw(verticalAxis), 0);

            state &= input.gamepadPresent;
            state &= Cursor.lockState != CursorLockMode.Locked;

            return state;
        }

        public virtual bool IsCancelled() {
            return !input.gamepadPresent || Cursor.lockState == CursorLockMode.Locked;
        }

        public virtual bool StartModule(ILughEventSystem system) {
            if (logOperations) {
                Debug.Log($"{name}: Starting");
            }

            return Init(system);
        }

        public virtual void StopModule(ILughEventSystem system) {
            if (logOperations) {
                Debug.Log($"{name}: Stopping");
            }

            ClearState(system);
        }

        /// <summary>
        /// Order matters. Fresh input is read first. Selection and navigation then move focus
        /// before the buttons are processed, and the EndOfFrame calls run last.
        /// </summary>
        public virtual void Process(ILughEventSystem system) {
            if (Guard.IsRaised(ref frameReentry)) return;

            buttonLogic.multiClickTimeout = multiClickTimeout;

            selectLogic.axisDeadZone = axisDeadZone;
            selectLogic.axisRepeatDelay = axisRepeatDelay;
            selectLogic.axisRepeatFrequency = axisRepeatFrequency;

            UpdateGamepadData(system);

            selectLogic.ForceSelection(system);
            selectLogic.AccumulateNavMotion(navMotion);
            selectLogic.ProcessNavMotion(system);

            // Focus actions run before broadcast actions. Both share buttonLogic, so they share
            // one activeId.
            buttonLogic.ProcessButtons(system, focusActions, false);
            buttonLogic.ProcessButtons(system, broadcastActions, true);

            buttonLogic.EndOfFrame();
            selectLogic.EndOfFrame();
        }

        /// <summary>
        /// Deactivates any held presses, then drops all button state and pending flags.
        /// </summary>
        public virtual void ClearState(ILughEventSystem system) {
            buttonLogic.Cancel(system, focusActions, false);
            buttonLogic.Cancel(system, broadcastActions, true);
            buttonLogic.ClearState();
        }

        protected virtual void UpdateGamepadData(ILughEventSystem system) {
            // Button events carry the focused object's world position, or zero when nothing is
            // focused.
            buttonLogic.position = system.focus == null ? Vector2.zero : system.focus.transform.position.xy();
            buttonLogic.ClearEvents();

            buttonLogic.UpdateButtons(focusActions, ComputeButtonFlags);
            buttonLogic.UpdateButtons(broadcastActions, ComputeButtonFlags);

            // Navigation is suppressed while any focus press is held, so focus cannot move away
            // from a pressed control.
            navMotion = buttonLogic.IsAnyPressed() ? Vector2.zero : GetNavMotion();
        }

        /// <summary>
        /// Several flags can be set in one frame. For example, a press frame usually reports PRESS
        /// together with HELD.
        /// </summary>
        protected virtual ButtonEventFlags ComputeButtonFlags(string actionId) {
            ButtonEventFlags flags = 0;
            flags |= input.GetGamepadButtonDown(actionId) ? ButtonEventFlags.PRESS : 0;
            flags |= input.GetGamepadButtonUp(actionId) ? ButtonEventFlags.RELEASE : 0;
            flags |= input.GetGamepadButton(actionId) ? ButtonEventFlags.HELD : 0;

            if (logOperations) {
                if (flags != 0) {
                    Debug.Log($"{name}: Registered event [{actionId}:{flags}]");
                }
            }

            return flags;
        }

        Vector2 GetNavMotion() {
            Vector2 motion = Vector2.zero;

            motion.x = input.GetGamepadAxisRaw(horizontalAxis);
            motion.y = input.GetGamepadAxisRaw(verticalAxis);

            if (logOperations) {
                if (motion.sqrMagnitude > 0.1f) {
                    Debug.Log($"{name}: Nav motion = {motion}");
                }
            }

            // The raw axis pair goes through selectLogic.Saturate before it is accumulated.
            return selectLogic.Saturate(motion);
        }
    }
}
