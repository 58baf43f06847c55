/*
 * Tints an Image with a color given directly or read from a data point.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevik.Ui
{
    public class ColorDisplay : MonoBehaviour, RaltaRix.Lugh.IDisplay<Color>
    {
        public Image display;

        void Reset()
        {
            display = GetComponent<Image>();
        }

        public bool Set(Color value)
        {
            display.color = value;
            return true;
        }

        public bool Set(RaltaRix.Lugh.DataPoint point)
        {
            // An invalid data point resets the tint to white.
            return Set(point.isValid ? point.Get<Color>() : Color.white);
        }
    }
}
