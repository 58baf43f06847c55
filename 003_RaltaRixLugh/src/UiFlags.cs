/*
 * Serializable tag set that takes its default catalog from the LughSettings uiFlags.
 */
using System;
using UnityEngine;

namespace RaltaRix.Lugh {
    [Serializable]
    public class UiFlags : MultiTag {
        protected override IAssetList<TagAsset> defaultCatalog => RuntimeSettings<LughSettings>.I.uiFlags;
    }
}
