/*
 * Shows trueSprite or falseSprite on an Image according to a bool.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevik.Ui
{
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
        /// The change flag tells whether the shown sprite was swapped.
        /// </summary>
        public bool Set(bool value)
        {
            var sprite = value ? trueSprite : falseSprite;
            // Compared before the assignment, so false means the Image already showed the chosen
            // sprite.
            var changed = display.sprite != sprite;

            display.sprite=sprite;

            return changed;
        }
    }
}
