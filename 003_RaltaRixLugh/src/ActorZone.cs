/*
 * Keeps a list of the selectable controls found under this object, together with a tag set of
 * actors that other components read through LughNavUtility.GetActorZone. The list is rebuilt from
 * the children when the component is enabled with autoFill set, and again on every GetControls
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh
{
    public class ActorZone : MonoBehaviour
    {
        /// <summary>
        /// Indexed by an actor to decide whether that actor may use controls inside this zone.
        /// </summary>
        public MultiTag                             actors                      = new MultiTag();

        public bool                                 autoFill                    = true;

        [SerializeField, Disabled("autoFill")]
        private ILughSelectableProxy.IList          _controls                   = null;
        private IList<ILughSelectable> controls
        {
            get
            {
                return _controls;
            }
        }

        public IList<ILughSelectable> GetControls()
        {
            // The list is rebuilt from the current children before it is returned.
            UpdateControls();
            return  controls;
        }

        private void OnEnable()
        {
            if (autoFill)
                UpdateControls();
        }

        private void UpdateControls()
        {
            controls.Clear();
            // The true argument includes inactive children, so hidden controls are listed too.
            foreach (var c in GetComponentsInChildren<ILughSelectable>(true))
                controls.Add(c);
        }
    }
}
