/*
 * Keeps a stepped integer as an index, where the value is index times step clamped to minValue and
 * maxValue. Every write goes through SetInternal, which rounds to an index, writes to the bound
 * dataSource if one is set and refreshes the display. Try and Set add the onApply and onForce
 * processing and the onChange event on top of that path. OnEnable binds to the source and pulls
 * its value, and OnDisable frees the binding and releases the lock handles that LockSubControls
 * reacquires from the interactable flag.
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
    /// <summary>
    /// Integer version of the stepped selector, with the same wrapping and binding rules.
    /// </summary>
    public class IntRollover : MonoBehaviour, IControl<int>, IDisplay<int>, IField
    {
        #region References
        [Header("OBSOLETE")]
        [SerializeField, FormerlySerializedAs("_valueWidget")] [FormerlySerializedAs("_fieldBinder")] IFieldMapperProxy _fieldMapper;

        // New
        [Space, SerializeField] IIntDisplayProxy _display;
        public IDisplay<int> display => _display.value;
        #endregion

        #region Properties
        public DataBinding dataSource;
        #endregion

        #region Settings
        public string fieldKey;

        public int minValue = 0;
        public bool loop;
        [SerializeField] bool _interactable = true;

        [Space] public LughControl control;
        public IProxy<ILughInteractable, ILughInteractableProxy>.IList subControls;

        [Space] public IntEvent onChange;
        #endregion

        #region Private Settings
        public int defaultValue = 5;
        public int maxValue = 10;
        public int step = 1;
        #endregion

        #region Internal data
        bool initialized = false;
        int index = 0;
        /// <summary>
        /// Floor for the low end and ceiling for the high end keep both limits reachable. For
        /// example, min 0, max 10 and step 3 give indices 0 to 4.
        /// </summary>
        int minIndex => Mathf.FloorToInt((float)minValue/ (float)step);
        int maxIndex => Mathf.CeilToInt((float)maxValue / (float)step);

        RectTransform current;
        #endregion

        #region Internal data
        /// <summary>
        /// Holds one lock handle per sub-control. Entries are released and cleared on disable, then
        /// rebuilt on enable.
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
            control.interactableSelf = state;

            this._interactable = state;

            LockSubControls(!state);
        }

        void LockSubControls(bool locked)
        {
            foreach (var sub in this.subControls)
            {
                // The handle from the previous call is passed to Reacquire, and the result
                // replaces it, so repeated toggles reuse a single entry per sub-control.
                var newHandle = sub.interactionLock.Reacquire(handles.ForceGet(sub));

                handles[sub] = newHandle;
                newHandle.active = locked;
            }
        }
        #endregion

        #region Behaviour - Unity's
        void Start()
        {
            // A bound rollover already took the source value in OnEnable, which Unity runs before
            // Start, so only an unbound one falls back to defaultValue.
            if (!dataSource.isSet)
                value = defaultValue;

            UpdateVisual();
        }

        private void OnEnable()
        {
            if (dataSource.isSet)
            {
                DataBinder.I.Bind(dataSource, BindUpdate);

                SetInternal(dataSource.Get<int>());
            }

            // Locks are reapplied on enable because OnDisable released them all.
            LockSubControls(!interactable);
        }

        private void BindUpdate(EndPoint endPoint)
        {
            this.SetInternal(endPoint.source.Get<int>());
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
        [Serializable] public class IntEvent : UnityEvent<int> { }
        #endregion

        #region Public methods
        public int value
        {
            // The top index can overshoot maxValue. With step 3, index 4 gives 12, and the clamp
            // reports 10.
            get { return Mathf.Clamp(index * step, minValue, maxValue); }
            private set { this.SetInternal(value); }
        }

        public void Previous()
        {
            // Without loop, stepping below minIndex is clamped in SetInternal, so the value stays
            // at the minimum. With loop at minIndex, the value jumps to maxIndex*step. With max 10
            // and step 3, that is 12, which rounds up to index 4.
            value = !loop || index > minIndex ? (index - 1) * step : maxIndex*step;
        }

        public void Next()
        {
            value = !loop || index < maxIndex ? (index + 1) * step : minIndex*step;
        }
        #endregion
        #endregion

        #region Behaviour
        public void Try(int value)
        {
            // Equal values return before ProcessOnApply runs. Set is called only when
            // ProcessOnApply returns true.
            if (value == this.value)
                return;

            if (this.ProcessOnApply(ref value))
                this.Set(value);
        }

        public bool Set(int value)
        {
            // Returning false lets callers tell a no-op from a change. onChange then receives the
            // clamped value, not the requested one.
            if (value == this.value)
                return false;

            this.value = value;

            this.ProcessOnForce(value);
            this.onChange.Invoke(this.value);

            return true;
        }

        public Action<ValuePayload<int>> onApply { get; set; }
        public Action<ValuePayload<int>> onForce { get; set; }

        /// <summary>
        /// Re-applies the current value; this does nothing if the index is unchanged.
        /// </summary>
        public void Refresh()
        {
            this.SetInternal(value);
        }

        void SetInternal(int newValue)
        {
            // Values at or past max round up and values at or below min round down, so the ends
            // are not lost to rounding. For example, max 10 with step 3 gives index 4.
            var applyValue = newValue >= maxValue ? Mathf.CeilToInt((float)newValue / (float)step) : (newValue <= minValue ? Mathf.FloorToInt((float)newValue / (float)step) : Mathf.RoundToInt((float)newValue / (float)step));
            applyValue = Mathf.Clamp(applyValue, minIndex, maxIndex);

            // An unchanged index stops here, so the binding does not echo the value back.
            if (!Watcher.HasChanged(ref index, applyValue))
                return;

            // The value is read after the index update, so the source receives the new clamped
            // multiple of step.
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
        GameObject IField.gameObject => this.gameObject;
        #endregion
    }
}
