/*
 * Writes a string into a TextMeshPro label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RaltaRix.Lugh
{
    public class StringDisplay : MonoBehaviour, IDisplay<string>
    {
        public TMP_Text             text                    = null;

        private void Reset()
        {
            text = GetComponent<TMP_Text>();
        }

        public bool Set(string value)
        {
            text.text = value;
            // Unlike FloatDisplay, this method always assigns the text and always returns true,
            // even when the text is unchanged.
            return  true;
        }

        GameObject IField.gameObject => gameObject;
    }
}
