/*
 * Steps a float through evenly spaced values between minValue and maxValue, and keeps it in sync
 * with an optional data binding, a display and a set of sub-controls. The value is stored as an
 * integer step index. Next, Previous, Set and binding callbacks all go through SetInternal, which
 * rounds to the nearest step, clamps the index, writes the result back to the binding and
 * refreshes the display. Making the rollover non-interactable disables its control and activates a
 * lock on every sub-control. The handles for those locks are kept in a dictionary and released
 * when the component is disabled.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using RaltaRix.Internal;

namespace RaltaRix.Lugh
{
    public class FloatRollover : MonoBehaviour, IControl<float>, IDisplay<float>, IField
    {
        #region References
        [Header("OBSOLETE")]
        [SerializeField, FormerlySerializedAs("_valueWidget")] [FormerlySerializedAs("_fieldBinder")] IFieldMapperProxy _fieldMapper;

        // New
        [Space, SerializeField] IFloatDisplayProxy _display;
        public IDisplay<float> display => _display.value;
        #endregion

        #region Properties
        public DataBinding dataSource;
        #endregion

        #region Settings
        public string fieldKey;

        public float minValue = 0.0f;
        public bool loop;
        [SerializeField] bool _interactable = true;

        [Space] public LughControl control;
        public IProxy<ILughInteractable, ILughInteractableProxy>.IList subControls;

        [Space] public FloatEvent onChange;
        #endregion

        #region Private Settings
        public float defaultValue = 0.5f;
        public float maxValue = 1.0f;
        public float step = 0.1f;
        #endregion

        #region Internal data
        bool initialized = false;
        int index = 0;
        /// <summary>
        /// Index bounds round outward, so the last step may pass maxValue. With maxValue 1 and step
        /// 0.3, maxIndex is ceil(3.33) = 4, and the value getter clamps 4 × 0.3 = 1.2 back to 1.
        /// </summary>
        int minIndex => Mathf.FloorToInt(minValue / step);
        int maxIndex => Mathf.CeilToInt(maxValue / step);

        RectTransform current;
        #endregion

        #region Internal data
        /// <summary>
        /// Holds one handle per sub-control; the stored handle is passed back to Reacquire on each
        /// toggle, and the dictionary is emptied in OnDisable.
        /// </summary>
        readonly Dictionary<ILughInteractable, MultiLock.Handle> handles = new Dictionary<ILughInteractable, MultiLock.Handle>();
        #endregion
        #region Behaviour
        public bool interactable
        {
            get { return _interactable; }
            set { SetInteractable(value); }
        }

        void SetInteractable(bool state)
        {
            this._interactable = state;

            control.interactableSelf = state;

            LockSubControls(!state);
        }

        void LockSubControls(bool locked)
        {
            foreach (var sub in this.subControls)
            {
                // The handle stored for this sub-control is handed to Reacquire, and the returned
                // handle replaces it; its active flag carries the lock state.
                var newHandle = sub.interactionLock.Reacquire(handles.ForceGet(sub));

                handles[sub] = newHandle;
                newHandle.active = locked;
            }
        }
        #endregion

        #region Behaviour - Unity's
        void Start()
        {
            // OnEnable runs before Start, so a bound rollover already holds the bound value here,
            // and only an unbound one takes defaultValue.
            if (!dataSource.isSet)
                value = defaultValue;

            // Called explicitly because SetInternal skips the display when the default rounds to
            // the index already held, such as defaultValue 0 at index 0.
            UpdateVisual();
        }

        private void OnEnable()
        {
            if (dataSource.isSet)
            {
                DataBinder.I.Bind(dataSource, BindUpdate);

                // Pulls the current bound value once so the rollover matches the binding before
                // any change arrives.
                SetInternal(dataSource.Get<float>());
            }

            // Handles were released in OnDisable, so the lock state is applied again on every
            // enable.
            LockSubControls(!interactable);
        }

        private void BindUpdate(EndPoint endPoint)
        {
            this.SetInternal(endPoint.source.Get<float>());
        }

        private void OnDisable()
        {
            // Only a bound rollover has a callback to free, as in OnEnable.
            if (dataSource.isSet)
                DataBinder.I.Free(this.dataSource, this.BindUpdate);

            this.handles.Values.ForEach(h => h.Release());
            this.handles.Clear();
        }

        #endregion

        #region Behaviour
        #region Events
        [Serializable] public class FloatEvent : UnityEvent<float> { }
        #endregion

        #region Public methods
        public float value
        {
            get { return Mathf.Clamp(index * step, minValue, maxValue); }
            private set { this.SetInternal(value); }
        }

        public void Previous()
        {
            // Wraps only when loop is set and the index already sits at its bound; otherwise it
            // steps past the bound and SetInternal clamps. With min 0, max 1, step 0.25 and loop
            // on, Previous at index 0 jumps to 4 × 0.25 = 1.
            value = !loop || index > minIndex ? (index - 1) * step : maxIndex * step;
        }

        public void Next()
        {
            // Mirror of Previous: at maxIndex with loop on, the value wraps to minIndex × step.
            value = !loop || index < maxIndex ? (index + 1) * step : minIndex * step;
        }
        #endregion
        #endregion

        #region Behaviour
        public void Try(float value)
        {
            if (value == this.value)
                return;

            // ProcessOnApply may rewrite the value through the ref parameter; Set runs only when
            // it returns true.
            if (this.ProcessOnApply(ref value))
                this.Set(value);
        }

        public bool Set(float value)
        {
            if (value == this.value)
                return false;

            this.value = value;

            this.ProcessOnForce(value);
            // Listeners receive the rounded, clamped value, not the argument.
            this.onChange.Invoke(this.value);

            return true;
        }

        public Action<ValuePayload<float>> onApply { get; set; }
        public Action<ValuePayload<float>> onForce { get; set; }

        void SetInternal(float newValue)
        {
            // With step 0.25 and range 0 to 1, 0.6 / 0.25 = 2.4 rounds to index 2, giving value
            // 0.5; 1.3 rounds to 5 and clamps to 4, giving value 1.
            var applyValue = Mathf.RoundToInt(newValue / step);
            applyValue = Mathf.Clamp(applyValue, minIndex, maxIndex);

            // Watcher.HasChanged takes the index by ref. When it reports no change, the binding
            // and display are left untouched, so a binding callback carrying the same value ends
            // here.
            if (!Watcher.HasChanged(ref index, applyValue))
                return;

            if (dataSource.isSet)
                dataSource.Set(value);

            UpdateVisual();
        }

        void UpdateVisual()
        {
            display.Set(value);
        }
        #endregion

        #region Properties
        UnityEngine.GameObject IField.gameObject => this.gameObject;
        #endregion
    }
}
