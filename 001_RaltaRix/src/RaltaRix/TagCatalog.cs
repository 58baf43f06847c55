/*
 * Adds nothing to BaseAssetCatalog<TagAsset> beyond a Create menu entry.
 */
using UnityEngine;

namespace RaltaRix
{
    [CreateAssetMenu(menuName = "RaltaRix/Data/Tag Catalog", fileName = "TagCatalog")]
    public class TagCatalog : BaseAssetCatalog<TagAsset>
    {
    }
}
