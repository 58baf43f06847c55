/*
 * Drives UI focus, buttons, drags, scrolling and key navigation from mouse input. Each Process
 * call updates the pointer state from the input source, raycasts to find the object under the
 * cursor, and refills the per-frame flags for buttonLogic and dragLogic. It then runs move and
 * scroll handling, navigation from mapped buttons, button presses and drags, in that order. If the
 * event system asks for a pointer refresh, the raycast and move handling run again. The module
 * asks to be used on mouse motion, scrolling or any mapped button edge, and it is cancelled when
 * the mouse disappears or the cursor is locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix.Lugh {
    public class LughMouseModule : MonoBehaviour, ILughInputModule {
        [SerializeField] ILughInputSourceProxy _input = new ILughInputSourceProxy();
        [SerializeField] SingleTag controlScheme = new SingleTag();

        public ILughInputSource input {
            set => _input.value = value;
            get => _input.value;
        }

        [SerializeField] List<string> focusActions;
        [SerializeField] List<string> broadcastActions;

        /// <summary>
        /// Maps an input action to a navigation direction. Deconstruct lets Process unpack each
        /// mapping as an (action, direction) tuple.
        /// </summary>
        [Serializable]
        public class NavActionMapping {
            public string action;
            public LughNavDirection direction;

            public void Deconstruct(out string action, out LughNavDirection direction) {
                action    = this.action;
                direction = this.direction;
            }
        }

        [SerializeField] List<NavActionMapping> navActions;

        [Space] public float axisDeadZone = 0.6f;
        public          float axisRepeatDelay     = 0.5f; // Delay for a held key to start repeating
        public          float axisRepeatFrequency = 10.0f; // Repeat motions/second

        [Space] public float multiClickTimeout = 0.3f;

        [Header("Debug")] public bool logOperations;

        /// <summary>
        /// This frame's pointer reading. delta is measured against the position stored on the
        /// previous update.
        /// </summary>
        protected class PointerStateStore {
            public Vector2    position;
            public Vector2    delta;
            public Vector2    scrollDelta;
            public GameObject target;
        }

        readonly LughSelectLogic  selectLogic  = new LughSelectLogic();
        readonly LughButtonLogic  buttonLogic  = new LughButtonLogic();
        readonly LughDragLogic    dragLogic    = new LughDragLogic();
        readonly PointerStateStore pointerState = new PointerStateStore();

        bool            frameReentry;
        /// <summary>
        /// Updated only when mouse data is read during Process. IsRequested compares against it to
        /// detect motion.
        /// </summary>
        Vector2         lastMousePosition;
        Vector2         mousePosition;

        /// <summary>
        /// Marks which pointer changes happened this frame. RunProcess checks it to choose the
        /// handlers.
        /// </summary>
        [Flags]
        protected enum PointerFrameFlag {
            MOVE   = 0x01,
            SCROLL = 0x02,
        }

        PointerFrameFlag pointerFlags;

        protected virtual void OnEnable() {
            buttonLogic.module = this;
            selectLogic.module = this;
        }

        /// <summary>
        /// Stores the current position so the first IsRequested check after starting does not see a
        /// jump.
        /// </summary>
        protected virtual bool Init(ILughEventSystem system) {
            lastMousePosition = input.mousePosition;

            return true;
        }

        protected void LateUpdate() {
            frameReentry = false;
        }

        // ---------------------
        // ILughInputModule
        // ---------------------

        public bool remoteClientSupport => false;

        public ControlType controlType => ControlType.POINTER;

        string ILughInputModule.name => name;

        SingleTag ILughInputModule.controlScheme => controlScheme;

        bool ILughInputModule.enabled => enabled;

        public virtual bool IsSupported() {
            return true;
        }

        /// <summary>
        /// Requests control when any focus, broadcast or navigation action goes down or up, when
        /// the mouse has moved since the last update, or when the wheel scrolled. All of these
        /// count only with a mouse present and the cursor not locked.
        /// </summary>
        public virtual bool IsRequested() {
            bool state = false;

            foreach (var action in focusActions) {
                state |= input.GetGamepadButtonDown(action);
            }

            foreach (var action in broadcastActions) {
                state |= input.GetGamepadButtonDown(action);
            }

            foreach (var action in focusActions) {
                state |= input.GetGamepadButtonUp(action);
            }

            foreach (var action in broadcastActions) {
                state |= input.GetGamepadButtonUp(action);
            }

            {
                foreach (var action in navActions.Select(m => m.action)) {
                    state |= input.GetGamepadButtonDown(action);
                }
                foreach (var action in navActions.Select(m => m.action)) {
                    state |= input.GetGamepadButtonUp(action);
                }
            }

            state |= (input.mousePosition - lastMousePosition).sqrMagnitude > 0;
            state |= input.mouseScrollDelta.sqrMagnitude > 0;

            state &= input.mousePresent;
            state &= Cursor.lockState != CursorLockMode.Locked;

            return state;
        }

        public virtual bool IsCancelled() {
            return !input.mousePresent || Cursor.lockState == CursorLockMode.Locked;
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

        public virtual void Process(ILughEventSystem system) {
            if (Guard.IsRaised(ref frameReentry)) return;

            buttonLogic.multiClickTimeout = multiClickTimeout;

            selectLogic.axisDeadZone = axisDeadZone;
            selectLogic.axisRepeatDelay = axisRepeatDelay;
            selectLogic.axisRepeatFrequency = axisRepeatFrequency;

            UpdateMouseData(system);

            // Move and scroll handling run only on frames where the pointer actually moved or
            // scrolled.
            RunProcess(PointerFrameFlag.MOVE,   () => ProcessMouseMove(system));
            RunProcess(PointerFrameFlag.SCROLL, () => ProcessMouseScroll(system));

            // Each mapped action adds its held state, filtered to its direction, to the navigation
            // input.
            foreach (var (action, direction) in navActions) {
                selectLogic.AccumulateNavButton(input.GetGamepadButton(action), LughSelectLogic.DirToFilter(direction));
            }

            // When keys produced navigation, the selection is forced first. If that succeeded,
            // button events then use the focused object's position instead of the cursor position.
            if (selectLogic.hasMotion) {
                if (selectLogic.ForceSelection(system)) {
                    buttonLogic.position = system.focus == null ? Vector2.zero : system.focus.transform.position.xy();
                }

                selectLogic.ProcessNavMotion(system);
            }

            buttonLogic.ProcessButtons(system, focusActions, false);
            buttonLogic.ProcessButtons(system, broadcastActions, true);
            // Drags are processed only for focus actions, even though the drag flags are also
            // filled for broadcast actions.
            dragLogic.ProcessButtons(system, focusActions);

            // The re-read and move handling let focus and target catch up with UI changes caused
            // by this frame's events.
            if (system.pointerRefreshRequired) {
                UpdateMouseData(system);
                ProcessMouseMove(system);
            }

            buttonLogic.EndOfFrame();
            selectLogic.EndOfFrame();
        }

        /// <summary>
        /// Only button state is cleared here. The drag state is left as it is.
        /// </summary>
        public virtual void ClearState(ILughEventSystem system) {
            buttonLogic.Cancel(system, focusActions, false);
            buttonLogic.Cancel(system, broadcastActions, true);
            buttonLogic.ClearState();
        }

        protected void RunProcess(PointerFrameFlag flag, Action processor) {
            if (Bitmask.IsSet(pointerFlags, flag)) {
                processor();
            }
        }

        /// <summary>
        /// Example: a stored position of (100,50) and a new reading of (103,50) give a delta of
        /// (3,0). Its sqrMagnitude of 9 is not near zero, so MOVE is flagged. On the first update
        /// the delta is measured from (0,0).
        /// </summary>
        protected virtual void UpdateMouseData(ILughEventSystem system) {
            lastMousePosition = input.mousePosition;
            var mousePosition = input.mousePosition;

            pointerState.delta = mousePosition - pointerState.position;
            pointerState.position = mousePosition;
            pointerState.scrollDelta = input.mouseScrollDelta;
            // The raycast result becomes both the drag target and the object used for focus,
            // target and scroll.
            pointerState.target = LughModuleUtility.Raycast(mousePosition, system.actor);

            buttonLogic.position = pointerState.position;
            dragLogic.position = pointerState.position;
            dragLogic.target = pointerState.target;
            pointerFlags = ComputePointerFlags();

            // Flags are rebuilt from scratch each frame, so a PRESS left uncleared by a failed
            // press does not carry over to the next frame.
            buttonLogic.ClearEvents();

            buttonLogic.UpdateButtons(focusActions, ComputeButtonFlags);
            buttonLogic.UpdateButtons(broadcastActions, ComputeButtonFlags);

            dragLogic.ClearEvents();

            dragLogic.UpdateButtons(focusActions, ComputeButtonFlags);
            dragLogic.UpdateButtons(broadcastActions, ComputeButtonFlags);
        }

        /// <summary>
        /// Near-zero changes count as none because they are compared with Mathf.Approximately.
        /// </summary>
        protected PointerFrameFlag ComputePointerFlags() {
            PointerFrameFlag flags = 0;

            flags |= (Mathf.Approximately(pointerState.scrollDelta.sqrMagnitude, 0) ? 0 : PointerFrameFlag.SCROLL);
            flags |= (Mathf.Approximately(pointerState.delta.sqrMagnitude, 0) ? 0 : PointerFrameFlag.MOVE);

            return flags;
        }

        /// <summary>
        /// Mouse buttons are read through the same named gamepad button calls as other actions.
        /// </summary>
        protected ButtonEventFlags ComputeButtonFlags(string actionId) {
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

        /// <summary>
        /// Focus follows the cursor only while no press is held, so a held button keeps focus on
        /// its control. The system's target always follows the cursor, and the release logic uses
        /// it to tell whether the cursor left the control.
        /// </summary>
        protected virtual void ProcessMouseMove(ILughEventSystem system) {
            var target = pointerState.target;

            if (!buttonLogic.IsAnyPressed()) {
                system.Focus(this, target);
            }

            system.Target(this, target);
        }

        /// <summary>
        /// Scroll events go to the object under the cursor and are suppressed while any press is
        /// held.
        /// </summary>
        void ProcessMouseScroll(ILughEventSystem system) {
            var target = pointerState.target;
            var scroll = pointerState.scrollDelta;

            if (!Mathf.Approximately(scroll.sqrMagnitude, 0) && !buttonLogic.IsAnyPressed()) {
                system.Scroll(this, target, pointerState.scrollDelta);
            }
        }
    }
}
