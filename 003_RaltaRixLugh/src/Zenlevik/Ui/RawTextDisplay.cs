using UnityEngine;
using RaltaRix.Lugh;

namespace Zenlevik.Ui
{
    public class RawTextDisplay : MonoBehaviour, IDisplay<string>
    {
        public TMPro.TMP_Text asTmp;

        void Awake()
        {
            // A field that was never assigned, or points at a destroyed text, is filled from this
            // object.
            if (asTmp == null)
            {
                asTmp = GetComponent<TMPro.TextMeshProUGUI>();
            }
        }

        public bool Set(string value)
        {
            if (asTmp != null)
            {
                asTmp.text = value;
            }

            return false;
        }
    }
}
