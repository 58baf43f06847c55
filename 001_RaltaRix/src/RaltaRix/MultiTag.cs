/*
 * Concrete serializable multi-selection of TagAsset values from a tag catalog.
 */
using System;
using UnityEngine;

namespace RaltaRix
{
    [Serializable]
    public class MultiTag : MultiAssetSelection<TagAsset>
    {
    }
}
