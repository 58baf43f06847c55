using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix
{
    ///
    /// <b>Usage</b>
    /// Inherit this class and create a concrete example, example: 
    /// public class SingleTag : SingleAssetSelection{TagAsset}.  
	/// <b> Considerations </b>
	/// - Because the inspector property drawer cannot set the catalog value of a derived class, catalogs must be set either manually in the
	/// inspector or at runtime by your code.
    /// - If you'd rather not have two classes, you can define the catalog in both the inspector and this class.
	///
    [Serializable]
	public abstract class SingleAssetSelection<TAsset> : IAssetSelection, IEnumerable<UnityEngine.Object>
		where TAsset : UnityEngine.Object
    {
        /// <summary>
        /// Catalog behind a proxy so it can be a Unity asset or a plain object.
        /// </summary>
        [SerializeField] ICatalogProxy _catalog = new ICatalogProxy();

		[Serializable] class ICatalogProxy : IProxy<IAssetList<TAsset>, ICatalogProxy> { }
		
		/// <summary>
		/// Holds at most one asset; null means nothing is selected.
		/// </summary>
		[SerializeField]
        private TAsset selection;
		
		/// <summary>
		/// Loads a iAssset list with the name you passed in.
		/// </summary>
		public void LoadCatalog(string path) => catalog = Resources.Load(path) as IAssetList<TAsset>;

		/// <summary>
		/// Returns the FIRST selected asset.
		/// </summary>
		public TAsset selected { get { return selection; } }
		
		/// <summary>
		/// Copy both catalog (as copy by reference) and assets values from source into this instance.
		/// </summary>
		public void CopyFrom(SingleAssetSelection<TAsset> source)
		{
			catalog = source.catalog;
			// Copies the selection after the catalog, because SetCatalog clears it.
			selection = source.selection;
		}

		/// <summary>
		/// Copy Does not initialize the source catalog. This can be used to more performantly copy one asset list to another without double initializing the catalog value. 
		/// </summary>
		public void UnsafeCopyFrom(SingleAssetSelection<TAsset> source)
		{
			// Goes around SetCatalog, so the selection is not cleared before the copy.
			_catalog.unsafeValue = source._catalog.unsafeValue;
			selection = source.selection;
		}
		
		/// <summary>
		/// Returns string of first selected asset name, enclosed in brackets.
		/// </summary>
		public override string ToString() => $"[{(selection != null ? selection.name : "")}]";

		public IAssetList<TAsset> catalog { get { return _catalog.value; } set { SetCatalog(value); } }
		
		/// <summary>
		/// Allows you to query and mutate the FIRST selected value, .ie.
		///
		/// if(tags[myTag]) DoHurtAction();
		///
		/// tags[damageTag] = true; // set the tag
		/// </summary>
		public bool this[TAsset asset]
		{
			get
			{
				return selection == asset;
			}
			set
			{
				// Setting false clears the selection even when asset is not the selected one.
				selection = (catalog != null && catalog.assets.Contains(asset) && value) ? asset : null;
			}
		}
		
		/// <summary>
		/// Allows you to query or mutate the FIRST selected singular asset by name.
		/// </summary>
		public bool this[string assetName]
		{
			get { return selection != null && selection.name == assetName; }
			// An unknown name or a missing catalog leaves nothing selected.
			set { selection = value ? catalog?.Get(assetName) : null; }
		}
		
		/// <summary>
		/// Learns the first selected asset from the mask. If multiple assets are found, the last one will end up being the one selected.
		/// </summary>
		public void FromBitmask(ulong mask)
		{
			// Unlike the multi version, a mask with no matching bits keeps the previous selection;
			// a null catalog throws.
			int index = 0;
			foreach(var asset in catalog.assets)
			{
				if(index < 64 && (mask & (ulong)1 << index) != 0)
					selection = asset;
				index++;
			}
		}

		/// <summary>
		/// Exports the FIRST selected asset as a bitmask.
		/// </summary>
		public ulong ToBitmask()
		{
			if(catalog == null) return (ulong)0;
			ulong mask = 0;
			int index = 0;
			foreach(var asset in catalog.assets)
			{
				if(selection == asset && index < 64)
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
			get
			{
				return this.selection == asset;
			}
			set { this[asset as TAsset] = value; }
		}

		/// <summary>
		/// Returns true if at least one of the internal assets intersects with at least one of the provided assets
		/// </summary>
		public bool Intersects(IAssetSelection other)
		{
			if(other == null) return false;
			// With no selection this asks other about null.
			return other[selection];
		}
		
		/// <summary>
		/// Returns true if the selected asset is among the provided assets
		/// </summary>
		public bool Contains(IAssetSelection other)
		{
			if(other == null) return false;
			foreach(var asset in other)
				if(selection == asset)
					return true;

			return false;
		}
        public IEnumerator<UnityEngine.Object> GetEnumerator()
        {
            // An empty selection enumerates nothing.
            if(selection != null)
                yield return selection;
        }

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		bool CheckBitmaskOverflow()
        {
			// The length of the list is higher than the bits of the mask (64) so some flags cannot be set.
			if(catalog.assets.Count > 64)
			{
				Debug.LogError($"Tag list {catalog} has more than 64 elements, some tags cannot be set from bitmask.");
				return true;
			}
			
			return false;
		}

		void SetCatalog(IAssetList<TAsset> value)
        {
			if(catalog == value) return;
			_catalog.value = value;
			// Changing the catalog clears the selection, since the old asset may not belong to the
			// new one.
			selection = default;
		}
	}
}
