/*
 * Asset that maps integer indices to colors: Get returns records[idx] for an index inside the list
 * and invalidColor otherwise, e.g. index 3 of a three-entry list or index -1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh 
{

    [CreateAssetMenu(fileName = "ColorIndex", menuName = "RaltaRix/Lugh/Color Index")]
    public class ColorIndex : ScriptableObject
    {
        public Color invalidColor;
        public List<Color> records;

        public Color Get(int idx)
        {
            if (idx < 0 || idx >= records.Count) return invalidColor;
            else return records[idx];
        } // Get
    } // class ColorIndex
} // namespace
