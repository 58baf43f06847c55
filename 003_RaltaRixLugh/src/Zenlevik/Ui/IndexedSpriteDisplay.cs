/*
 * Sets an Image's sprite to the SpriteIndex entry for an integer given directly or read from a
 * data point.
 */
using UnityEngine;
using UnityEngine.UI;
using RaltaRix.Lugh;

namespace Zenlevik.Ui
{
    public class IndexedSpriteDisplay : MonoBehaviour, IDisplay<int>
    {
        public Image display;
        public SpriteIndex index;

        void Reset()
        {
            display = GetComponent<Image>();
        }

        public bool Set(int value)
        {
            // The result reports whether the lookup gave a sprite, not whether it changed; a null
            // result is still assigned.
            return (display.sprite = index.Get(value)) != null;
        }

        public bool Set(DataPoint point)
        {
            return Set(point.isValid ? point.Get<int>() : -1);
        }
    }
}
