using UnityEngine;
using RaltaRix.Lugh;

namespace Zenlevik.Ui
{
    public class RawTextDisplay : MonoBehaviour, IDisplay<string>
    {
        public TMPro.TMP_Text asTmp;

        void Awake()
        {
            // The object cast checks the raw reference, so only a field that was never assigned is
            // filled from this object.
            if ((object)asTmp == null)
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
