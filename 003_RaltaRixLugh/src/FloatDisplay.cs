/*
 * Shows a float as text in a TextMeshPro label and reports whether the label changed.
 */
using UnityEngine;
using TMPro;
using System.Globalization;

namespace RaltaRix.Lugh
{
    public class FloatDisplay : MonoBehaviour, IDisplay<float>
    {
        public TMP_Text             text                    = null;

        public bool Set(float value)
        {
            // Invariant culture keeps '.' as the decimal separator, so 1.5 shows as "1.5" in every
            // locale.
            var str = value.ToString(provider: CultureInfo.InvariantCulture);
            // Returning false when the string already matches skips the reassignment and tells the
            // caller nothing changed.
            if (str == text.text)
                return  false;
            text.text = str;
            return  true;
        }

        GameObject IField.gameObject => gameObject;
    }
}
