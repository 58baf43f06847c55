/*
 * Shows visualTrue for true and visualFalse for false; both must be assigned, because neither is
 * null-checked.
 */
using UnityEngine;

namespace Zenlevik.Ui
{
    public class ToggledChildDisplay : MonoBehaviour, RaltaRix.Lugh.IDisplay<bool>
    {
        public RectTransform visualTrue;
        public RectTransform visualFalse;

        public bool Set(bool value)
        {
            visualTrue.gameObject.SetActive(value);
            visualFalse.gameObject.SetActive(!value);

            return false;
        }
    }
}
