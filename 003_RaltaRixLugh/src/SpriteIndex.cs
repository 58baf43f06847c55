/*
 * Asset that maps integer indices to sprites: Get returns records[idx] for an index inside the
 * list and invalidSprite otherwise, e.g. index 3 of a three-entry list or index -1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh 
{

    [CreateAssetMenu(fileName = "SpriteIndex", menuName = "RaltaRix/Lugh/Sprite Index")]
    public class SpriteIndex : ScriptableObject
    {
        public Sprite invalidSprite;
        public List<Sprite> records;

        public Sprite Get(int idx)
        {
            if (idx < 0 || idx >= records.Count) return invalidSprite;
            else return records[idx];
        } // Get
    } // class SpriteIndex
} // namespace
