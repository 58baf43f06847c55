/*
 * Shows a sprite on an Image, substituting nullSprite when none is given.
 */
using UnityEngine;
using UnityEngine.UI;
using RaltaRix.Lugh;

namespace Zenlevik.Ui
{
    public class SpriteDisplay : MonoBehaviour, IDisplay<Sprite>
    {
        public Image display;
        public Sprite nullSprite;

        void Reset()
        {
            display = GetComponent<Image>();
        }

        public bool Set(Sprite value)
        {
            var changed = display.sprite != value;

            // Unity's object truth test treats a destroyed sprite as missing too. The Image is
            // hidden only when neither sprite exists.
            display.sprite = value ? value : nullSprite;
            display.enabled = nullSprite != null || display.sprite != null;

            return changed;
        }
    }
}
