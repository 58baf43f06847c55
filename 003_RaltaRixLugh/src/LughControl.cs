/*
 * Base selectable, navigable control that relays highlight and active transitions from
 * LughInteractable to inspector UnityEvents. Selection and interaction locking are delegated to
 * LughSelectableHelper and LughInteractableHelper. The self locks are refreshed from the
 * serialized flags on enable, the control lock is recomputed every frame in Update, and both
 * helpers are disabled in OnDisable. Selection events are answered by
 * LughSelectableHelper.Process.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
    public class LughControl : LughInteractable, ILughSelectable, ILughEventHandler<LughSelectionEvent>
    {
        #region Events
        [Space()] public UnityEvent onHighlightOn;
        public UnityEvent onHighlightOff;

        public UnityEvent onActiveOn;
        public UnityEvent onActiveOff;
        #endregion

        #region Serialized Data
        [Space]
        [SerializeField] bool _selectable = true;
        [SerializeField] LughNavSettings _navigation = LughNavSettings.defaultNavigation;
        #endregion

        #region Commons
        #region LughUIComponent Implementations
        public virtual bool selectableSelf 
        {
            get { return _selectable; }
            set 
            {
                _selectable = value;
                // Storing the flag alone is not enough; the helper updates the self lock so the
                // change takes effect now.
                LughSelectableHelper.UpdateSelfLock(this, value);
            }
        }
        #endregion

        #region Behaviour
        #region Settings
        public LughNavSettings navigation
        {
            get { return this._navigation; }
            set { this._navigation = value; }
        }
        #endregion
        #endregion
        #endregion

        #region Inheritance
        #region Sub-behaviours - Unity's
        protected override void OnValidate()
        {
            base.OnValidate();
            // Validate receives the serialized field rather than selectableSelf, so a subclass
            // override of the property does not affect editor validation.
            LughSelectableHelper.Validate(this, this._selectable);
        }

        protected override void Awake()
        {
            base.Awake();
            LughSelectableHelper.Initialize(this, this);
        }

        protected override void OnEnable()
        {
            // Self locks are brought in line with the serialized flags before the helpers are
            // enabled.
            LughSelectableHelper.UpdateSelfLock(this, this.selectableSelf);
            LughInteractableHelper.UpdateSelfLock(this, this.interactableSelf);

            LughSelectableHelper.Enable(this, this);
            LughInteractableHelper.Enable(this.animator, this.states);
            
        }

        protected virtual void Update()
        {
            // Runs every frame, so a subclass overriding Update must call this version to keep the
            // control lock current.
            LughSelectableHelper.UpdateControlLock(this, this);
        }

        protected virtual void OnDisable()
        {
            LughInteractableHelper.Disable(this);
            LughSelectableHelper.Disable(this);
        }
        #endregion

        #region Sub-behaviours - Interfaces
        protected override void OnHighlightOn()
        {
            this.onHighlightOn.Invoke();
        }

        protected override void OnHighlightOff()
        {
            this.onHighlightOff.Invoke();
        }

        protected override void OnActiveOn()
        {
            this.onActiveOn.Invoke();
        }

        protected override void OnActiveOff()
        {
            this.onActiveOff.Invoke();
        }
        #endregion
        #endregion

        #region Interface Impls
        #region ILughSelectable Impl
        GameObject ILughSelectable.gameObject => this.gameObject;

        /// <summary>
        /// Created once per instance and shared by every caller that locks selection of this
        /// control.
        /// </summary>
        public MultiLock selectionLock { get; } = new MultiLock();

        bool ILughEventHandler<LughSelectionEvent>.enabled => this.enabled;
        
        public bool Handle(LughSelectionEvent eventData) => LughSelectableHelper.Process(this, eventData);
        #endregion
        #endregion
    }
}
