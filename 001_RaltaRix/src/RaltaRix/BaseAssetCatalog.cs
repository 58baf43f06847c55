/*
 * A ScriptableObject holding a serialized list of T assets, exposed through both asset-list
 * interfaces. Get returns the first non-null asset with a matching name, or null.
 */
using System.Linq;
using UnityEngine;

namespace RaltaRix
{
    public class BaseAssetCatalog<T> : ScriptableObject, IAssetList, IAssetList<T> where T: Object
    {
        [System.Serializable]
        public class AssetList : SubAssetsList<T> { }

        public AssetList assets = new AssetList();

        System.Collections.Generic.IReadOnlyList<Object> IAssetList.assets => assets;
        System.Collections.Generic.IReadOnlyList<T> IAssetList<T>.assets => assets;

        T IAssetList<T>.Get(string name) => assets.FirstOrDefault(asset => asset != null && asset.name == name);
    }
}
