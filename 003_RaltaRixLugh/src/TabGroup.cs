/*
 * Moves a single selected flag through the widgets of a widget set. Each widget's boolean field
 * named by fieldKey marks whether it is the selected one.
 */
using UnityEngine;

namespace RaltaRix.Lugh
{
    public class TabGroup : MonoBehaviour
    {
        [SerializeField]
        private IWidgetSetProxy         _widgetSet                  = null;
        public IWidgetSet               widgetSet                   { get { return  _widgetSet.value; } }

        public bool                     rollover                    = false;
        public string                   fieldKey                    = null;

        public void Next()
        {
            if (widgetSet == null || widgetSet.count == 0)
                return;

            int idx = GetSelected();
            // At the last index it wraps to 0 only with rollover, otherwise it stays: with count
            // 3, idx 2 and rollover false, the result is 2. With none selected, GetSelected
            // returns -1 and Next picks 0.
            idx = idx >= widgetSet.count - 1 ? rollover ? 0 : idx : idx + 1;
            SetSelected(idx);
        }

        public void Prev()
        {
            if (widgetSet == null || widgetSet.count == 0)
                return;

            int idx = GetSelected();
            // From -1 or 0, Prev goes to the last widget with rollover, otherwise to 0.
            idx = idx <= 0 ? rollover ? widgetSet.count - 1 : 0 : idx - 1;
            SetSelected(idx);
        }

        private void SetSelected(int idx)
        {
            // Every widget is written: true at idx and false everywhere else.
            for (int i = 0; i < widgetSet.count; ++i)
                widgetSet[i][fieldKey].Set(i == idx);
        }

        private int GetSelected()
        {
            for (int i = 0; i < widgetSet.count; ++i)
            {
                if (widgetSet[i][fieldKey].Get<bool>())
                    return  i;
            }
            // -1 means no widget's field is true.
            return  -1;
        }
    }
}
