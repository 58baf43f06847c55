using UnityEngine;
using UnityEngine.UI;

namespace Zenlevik.Ui
{
    /// <summary>
    /// Shows one of two sprites for a bool value.
    /// </summary>
    public class BoolSpriteDisplay : MonoBehaviour, RaltaRix.Lugh.IDisplay<bool>
    {
        public Image display;
        public Sprite trueSprite;
        public Sprite falseSprite;

        void Reset()
        {
            display = GetComponent<Image>();
        }

        /// <summary>
        /// The change flag compares whether a sprite was present before with the new value; it does
        /// not compare the two sprites.
        /// </summary>
        public bool Set(bool value)
        {
            var changed = (display.sprite != null) != value;

            display.sprite=value ? trueSprite : falseSprite;

            return changed;
        }
    }
}
