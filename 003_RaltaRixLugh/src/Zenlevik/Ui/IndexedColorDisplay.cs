/*
 * Colors an Image with the ColorIndex entry for an integer given directly or read from a data
 * point.
 */
using UnityEngine;
using UnityEngine.UI;
using RaltaRix.Lugh;

namespace Zenlevik.Ui
{
    public class IndexedColorDisplay : MonoBehaviour, IDisplay<int>
    {
        public Image display;
        public ColorIndex index;

        void Reset()
        {
            display = GetComponent<Image>();
        }
        
        public bool Set(int value)
        {
            display.color = index.Get(value);
            return true;
        }

        public bool Set(DataPoint point)
        {
            // An invalid data point is looked up as index -1.
            return Set(point.isValid ? point.Get<int>() : -1);
        }
    }
}
