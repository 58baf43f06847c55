/*
 * A selectable control that raises onTrigger when a trigger event reaches it, provided no
 * interaction lock is held and the navigation utility reports the object as hot.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
    [AddComponentMenu("Lugh/Controls/Lugh Button", 35)]
    [SelectionBase]
    [DisallowMultipleComponent]
    public class LughButton: LughControl, ILughEventHandler<LughTriggerEvent>
    {
        #region Events
        [Space()] public UnityEvent onTrigger;
        #endregion

        #region Behaviour
        public void Reset()
        {
            animator = GetComponent<Animator>();
        }

        public void Trigger()
        {
            if (!interactionLock && LughNavUtility.IsHot(this.gameObject))
                this.onTrigger.Invoke();
        }

        public virtual bool Handle(LughTriggerEvent eventData)
        {
            Trigger();

            // The event counts as handled even when the lock or hot check suppressed onTrigger.
            return true;
        }
        #endregion
    }
}
