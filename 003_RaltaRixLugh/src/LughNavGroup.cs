/*
 * Defines a navigation scope made of a static list of selectables and a dynamic list gathered from
 * the children of source transforms, registered with LughSystem while enabled. The group remembers
 * the last in-scope selection as current. Enter selects current, else the default control, else
 * the first scoped control, else the first available one. Membership is rebuilt lazily: LateUpdate
 * marks it dirty, and the next IsInScope or Enter call refreshes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace RaltaRix.Lugh
{
    /// <summary>
    /// These are non-generic serializable subclasses of IProxy, giving inspector fields a concrete
    /// type for each interface.
    /// </summary>
    [System.Serializable]
    public class IDataFilterProxy : IProxy<IDataFilter, IDataFilterProxy>
    {
    
    }

    [System.Serializable]
    public class IUiScopeProxy : IProxy<IUiScope, IUiScopeProxy>
    {
    
    }

    public class LughNavGroup : MonoBehaviour, IUiScope
    {
        public bool                     autoFill                    = true;
        public bool                     legacy                      = true;
        /// <summary>
        /// FormerlySerializedAs carries data saved under the old field name into this field.
        /// </summary>
        [SerializeField, Disabled("autoFill"), FormerlySerializedAs("_controls")]
        private ILughSelectableProxy.IList _staticScope            = null;
        private IList<ILughSelectable>  staticScope
        {
            get { return _staticScope; }
        }

        [SerializeField]
        private List<RectTransform> dynamicSources;

        /// <summary>
        /// Rebuilt from dynamicSources by UpdateControls; the static list is not rebuilt here.
        /// </summary>
        private readonly List<ILughSelectable> dynamicScope = new List<ILughSelectable>();

        [SerializeField, Disabled("autoFill")]
        private ILughSelectableProxy            _defaultControl             = null;
        public ILughSelectable                  defaultControl
        {
            get { return  _defaultControl.value; }
        }

        /// <summary>
        /// When set, the group takes the selection on enable, and again every frame while it has no
        /// current control.
        /// </summary>
        [Space, FormerlySerializedAs("_controls"), FormerlySerializedAs("autoSelect")]
        public bool                     captureOnEnable             = false;

        private bool                    isDirty                     = false;
        private ILughSelectable         current                     = null;

        public bool IsInScope(ILughSelectable selectable)
        {
            if (isDirty)
                UpdateControls();

            // A selectable counts as in scope if it appears in either list.
            return  dynamicScope.Contains(selectable) || staticScope.Contains(selectable);
        }

        private void OnEnable()
        {
            UpdateControls();
            // A remembered selection survives a disable and re-enable if it is still in scope.
            if (current == null)
                current = defaultControl;

            LughSystem.RegisterNavScope(this);

            if (captureOnEnable)
                Enter();
        }

        private void OnDisable()
        {
            LughSystem.UnregisterNavScope(this);
        }

        private void Update()
        {
            if (captureOnEnable && current == null)
                Enter();

            // Only a selection inside this scope replaces current, so when focus moves elsewhere
            // the last in-scope control stays remembered.
            var newCurrent = LughSystem.GetRelevant(gameObject)?.selection?.GetComponent<ILughSelectable>();

            if (IsInScope(newCurrent))
                current = newCurrent;
        }

        private void LateUpdate()
        {
            // Runs after every Update, so the first scope query of the next frame rebuilds the
            // dynamic list.
            isDirty = true;
        }

        private void UpdateControls()
        {
            // The flag is cleared before IsInScope is called below, which keeps that call from
            // re-entering UpdateControls.
            isDirty = false;
            dynamicScope.Clear();
            foreach (var source in dynamicSources)
            {
                foreach (var obj in source.GetComponentsInChildren<ILughSelectable>(true))
                    dynamicScope.Add(obj);
            }

            // invalidate current selection if it falls out of scope
            if (!IsInScope(current))
                current = null;
        }

        public void Enter()
        {
            if (isDirty)
                UpdateControls();

            if (current == null)
                current = defaultControl;
            if (current == null)
                current = dynamicScope.Count > 0 ? dynamicScope[0] : null;
            if (current == null)
                current = staticScope.Count > 0 ? staticScope[0] : null;

            // Example: with no current control and no default but two dynamic controls, the first
            // dynamic one is tried. If it is not hot or is selection-locked, FindFirstAvailable
            // searches this scope for the running system's actor.
            var ies = LughSystem.running;
            if (current == null || !LughNavUtility.IsHot(current.gameObject) || current.selectionLock)
                current = LughNavUtility.FindFirstAvailable(ies?.actor, this);

            // The selection goes through the running system, or through the fallback system when
            // none is running.
            if (current != null)
                (ies ?? LughSystem.fallback)?.Select(null, current.gameObject);
        }
    }
}
