/*
 * Shows the one child record whose position matches an index and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevik.Ui
{
    public class IndexedChildDisplay : MonoBehaviour, RaltaRix.Lugh.IDisplay<int>
    {
        public List<RectTransform> records;

        public bool Set(int value)
        {
            for (var c = 0; c < records.Count; ++c)
            {
                // With four records and value 2, records 0, 1 and 3 are hidden; value -1 or 4
                // hides all of them. Null entries are skipped.
                if (c == value || records[c] == null)
                    continue;

                records[c].gameObject.SetActive(false);
            }

            if (value >= 0 && value < records.Count && records[value] != null)
                records[value].gameObject.SetActive(true);

            return false;
        }
    }
}
