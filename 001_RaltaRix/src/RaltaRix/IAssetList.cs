/*
 * Declares interfaces for sets of Unity objects with a bool indexer per object and set
 * comparisons, and for read-only asset lists, one typed and searchable by name.
 */
using RaltaRix.Editors;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix
{
    public interface IAssetSelection : IEnumerable<UnityEngine.Object>
    {
        public bool this[UnityEngine.Object asset] { get; set; }
        public bool Intersects(IAssetSelection other);
        public bool Contains(IAssetSelection other);
    }
    public interface IAssetList {
        IReadOnlyList<UnityEngine.Object> assets { get; }
    }
    public interface IAssetList<out TAsset> where TAsset: class {
        IReadOnlyList<TAsset> assets { get; }

        public TAsset Get(string name);
    }
}
