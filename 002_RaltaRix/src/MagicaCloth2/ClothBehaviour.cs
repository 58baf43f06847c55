/*
 * Abstract MonoBehaviour base with an overridable hash that defaults to zero, and a flag that
 * becomes true once Unity draws its gizmos.
 */
using UnityEngine;

namespace MagicaCloth2
{
    /// <summary>
    /// basic calls overriden by MagicaCloth
    /// </summary>
    public abstract class ClothBehaviour : MonoBehaviour
    {
        public virtual int GetMagicaHashCode()
        {
            return 0;
        }

        public bool IsGizmoVisible { get; set; }

        protected virtual void OnDrawGizmos()
        {
            // Unity calls OnDrawGizmos in the editor while it draws gizmos, so the flag stays true
            // afterwards unless other code clears it.
            IsGizmoVisible = true;
        }


    }
}
