/*
 * Single-choice tag selection that converts implicitly to its selected tag asset.
 */
using System;
using UnityEngine;

namespace RaltaRix
{
    [Serializable]
    public class SingleTag : SingleAssetSelection<TagAsset>
    {
        public static implicit operator TagAsset(SingleTag s) => s.selected;
    }
}
