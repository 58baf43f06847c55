using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace RaltaRix
{
    /// <summary>
    /// <b>Usage</b>
    /// Inherit this class and create a concrete example, example: 
    /// public class MultiTag : MultiAssetSelection{TagAsset}.
    /// <b> Considerations </b>
    /// - Because the inspector property drawer cannot set the catalog value of a derived class, catalogs must be set either manually in the
    /// inspector or at runtime by your code.
    /// - If you'd rather not have two classes, you can define the catalog in both the inspector and this class.
    /// </summary>
    [Serializable]
    public abstract class MultiAssetSelection<TAsset> : IAssetSelection, IEnumerable<UnityEngine.Object>
        where TAsset : UnityEngine.Object
    {
        /// <summary>
        /// Kept behind a proxy so the catalog can be a Unity asset or a plain object implementing
        /// IAssetList.
        /// </summary>
        [SerializeField] ICatalogProxy _catalog = new ICatalogProxy();
        [FormerlySerializedAs("selection"), SerializeField]
        List<TAsset> _selection = new List<TAsset>();

        [Serializable] class ICatalogProxy : IProxy<IAssetList<TAsset>, ICatalogProxy> { }

        /// <summary>
        /// Null unless a derived class overrides it; LoadCatalog without a path uses it.
        /// </summary>
        protected virtual IAssetList<TAsset> defaultCatalog => default;

        /// <summary>
        /// Loads an asset list with the name you passed in.
        /// </summary>
        /// <param name="path">If value is null, the defaultCatalog will be loaded</param>
        public void LoadCatalog(string path = null)
        {
            // Does nothing when a catalog is already set, even if a different path is passed.
            if (catalog == null)
            {
                IAssetList<TAsset> asset = null;

                // A path that fails to load, or holds a different type, leaves the catalog null.
                if (path != null)
                    asset = Resources.Load(path) as IAssetList<TAsset>;
                else
                    asset = catalog = defaultCatalog;

                catalog = asset;
            }
        }

        /// <summary>
        /// Copy both catalog (as copy by reference) and assets values from source into this instance.
        /// </summary>
        public void CopyFrom(MultiAssetSelection<TAsset> source)
        {
            // Setting a different catalog clears the selection first, so the copy comes after it.
            catalog = source.catalog;
            selection.Clear();
            selection.AddRange(source.selection);
        }
        
        /// <summary>
        /// Copy Does not initialize the source catalog. For highly performance critical cases when it is guaranteed to already be
        /// initialized (such as constructor time) this can be used to more performantly copy one asset list to another without double initializing the catalog value. 
        /// </summary>
        public void UnsafeCopyFrom(MultiAssetSelection<TAsset> source)
        {
            // Goes around SetCatalog, so the existing selection is not cleared before the copy.
            _catalog.unsafeValue = source._catalog.unsafeValue;
            selection.Clear();
            selection.AddRange(source.selection);
        }

        /// <summary>
        /// Returns a string containing all names of selected assets, space separated within brackets.
        /// </summary>
        public override string ToString()
        {
            var ret = "[";
            foreach (var asset in selection)
                ret += (ret.Length == 1 ? "" : " ") + asset.name;
            ret += "]";
            return ret;
        }

        public IAssetList<TAsset> catalog { get { return _catalog.value; } set { SetCatalog(value); } }

        /// <summary>
        /// Removes all selected assets.
        /// </summary>
        public void Clear() { selection.Clear(); }

        /// <summary>
        /// Allows you to query and mutate the internal state of this selection, ie:
        /// if(tags[myTag]) DoHurtAction();
        /// </summary>
        public bool this[TAsset asset]
        {
            get
            { return selection.Contains(asset); }
            set
            {
                // Assets outside the catalog are silently ignored, and with no catalog every
                // assignment is ignored.
                if (catalog == null || !catalog.assets.Contains(asset))
                    return;

                // The Contains check keeps the list free of duplicates.
                if (value && !selection.Contains(asset))
                    selection.Add(asset);
                if (!value && selection.Contains(asset))
                    selection.Remove(asset);
            }
        }
        
        /// <summary>
        /// Allows you to query or mutate the selection by name.
        /// </summary>
        public bool this[string assetName]
        {
            get 
            {
                foreach(var asset in selection)
                    if(asset.name == assetName)
                        return true;
                
                return false; 
            }
            set 
            {
                if(catalog is null) return;
                
                TAsset tagAsset = null;

                // When names repeat in the catalog, the last match wins.
                foreach (var asset in catalog.assets)
                {
                    if(asset.name == assetName)
                        tagAsset = asset;
                }
                
                if(tagAsset == null)
                    return;
                
                if (value && !selection.Contains(tagAsset))
                    selection.Add(tagAsset);
                if (!value && selection.Contains(tagAsset))
                    selection.Remove(tagAsset);
            }
        }

        /// <summary>
        /// Apply (or remove) any assets in the catalog that are set in the mask.
        /// Works with 1, 2, 4, 8, 16, 32, and 64 bit masks.
        /// </summary>
        public void FromBitmask(ulong mask)
        {
            // Replaces the selection instead of merging into it; a null catalog throws here,
            // unlike ToBitmask.
            selection.Clear();
            int index = 0;
            foreach(var asset in catalog.assets)
            {
                // Bit i corresponds to the catalog order, e.g. mask 5 selects assets 0 and 2;
                // assets from 64 on have no bit.
                if(index < 64 && (mask & (ulong)1 << index) != 0)
                    selection.Add(asset);
                index++;
            }
        }

        /// <summary>
        /// Exports the current selection as a bitmask.
        /// Works with 1, 2, 4, 8, 16, 32, and 64 bit masks.
        /// </summary>
        public ulong ToBitmask()
        {
            // No catalog exports as an empty mask.
            if(catalog == null) return (ulong)0;
            ulong mask = 0;
            int index = 0;
            foreach(var asset in catalog.assets)
            {
                // Selected assets that are not in the catalog do not appear in the mask.
                if(selection.Contains(asset) && index < 64)
                    mask |= (ulong)1 << index;
                index++;
            }
            return mask;
        }
        
    /// <summary>
    /// Allows you to query the internal state of this selection, ie:
    /// if(something.tags[myTag]) DoHurtAction();
    /// </summary>
    public bool this[UnityEngine.Object asset]
        {
            get { return ((IEnumerable<UnityEngine.Object>)selection).Contains(asset); }
            set { this[asset as TAsset] = value; }
        }
        
        /// <summary>
        /// Returns true if at least one of the internal assets intersects with at least one of the provided assets
        /// </summary>
        public bool Intersects(IAssetSelection other)
        {
            if(other == null) return false;
            bool ret =  false;
            // Loops over every element with no early exit; an empty selection gives false.
            foreach(var self in selection)
                ret |= other[self];
            return ret;
        }
        
        /// <summary>
        /// Returns true if all of the provided assets are contained in the internal assets
        /// </summary>
        public bool Contains(IAssetSelection other)
        {
            if(other == null) return false;
            bool ret =  true;
            // An empty other gives true; assets of another type cast to null and fail the check.
            foreach(var asset in other)
                ret &= selection.Contains(asset as TAsset);
            return ret;
        }

        public IEnumerator<UnityEngine.Object> GetEnumerator()
        {
            foreach(var asset in selection)
                yield return asset;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Recreates the list lazily, because SetCatalog nulls it to clear the selection.
        /// </summary>
        List<TAsset> selection { get { if (_selection == null) _selection = new List<TAsset>(); return _selection; } set { _selection = value; } }

        bool CheckBitmaskOverflow()
        {
            // The length of the list is higher than the bits of the mask (64) so some flags cannot be set.
            if(catalog.assets.Count > 64)
            {
                Debug.LogError($"Asset catalog {catalog} has more than 64 elements, some tags cannot be set from bitmask.");
                return true;
            }
            
            return false;
        }

        void SetCatalog(IAssetList<TAsset> value)
        {
            // Reassigning the same catalog keeps the selection.
            if(catalog == value) return;
            _catalog.value = value;
            _selection = null;
        }
    }
}
