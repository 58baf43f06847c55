/*
 * Holds a data point as the root of a widget set and refreshes the set when a different point
 * arrives; the stored root is exposed through IDataSource.
 */
using System.Collections;
using UnityEngine;
using RaltaRix.Lugh;

namespace Zenlevik.Ui
{
    public class SetDisplay : MonoBehaviour, IDisplay<IList>, IDataSource
    {
        public WidgetSet widgetSet;
        DataPoint data;

        void Reset()
        {
            widgetSet = GetComponent<WidgetSet>();
        }

        bool RaltaRix.Lugh.IField.Set(DataPoint point)
        {
            // Equality is tested before storing, so setting the same point again skips the
            // refresh.
            var changed = !root.Equals(point);

            root = point;
            
            if(changed)
                widgetSet.Refresh(true);

            return changed;
        }

        public bool Set(IList value)
        {
            return SetValue(value);
        }

        bool SetValue(IList value)
        {
            return false;
        }

        public DataPoint root { get; private set; }
    }
}
