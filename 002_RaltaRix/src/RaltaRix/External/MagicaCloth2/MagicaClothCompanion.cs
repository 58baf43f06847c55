using System.Collections.Generic;
using System;
using MagicaCloth2;
using UnityEngine;

namespace RaltaRix.External.MagicaCloth2
{

    /// <summary>
    /// Collects the colliders below the collider roots (or below this transform when no roots are set)
    /// into the collider list of the MagicaCloth, then triggers the data update on the MagicaCloth.
    /// If you do that manually then you don't need this component.
    /// </summary>
    public class MagicaClothCompanion : MonoBehaviour
    {
        public MagicaCloth cloth;

        [Header("Collider Scan")]
        public bool includeInactive;

        public List<Transform> colliderRoots;

        private List<ColliderComponent> colliderBuffer = new();

        private List<ColliderComponent> colliderList
        {
            get => cloth.SerializeData.colliderCollisionConstraint.colliderList;
        }

        void Reset() => cloth = GetComponent<MagicaCloth>();

        [ContextMenu("Scan For Colliders")]
        public void RebuildCollidersList()
        {
            // not configured for this cloth
            try
            {
                // Any exception here, such as a null cloth or serialize data, is treated the same
                // as a missing list: nothing is cleared or updated.
                if (cloth.SerializeData.colliderCollisionConstraint.colliderList == null)
                    return;
            }
            catch (Exception)
            {
                return;
            }



            // The list is rebuilt from scratch, so colliders added by hand are dropped on every
            // scan.
            colliderList.Clear();

            // This transform is scanned only when the roots list is empty; a null roots list
            // throws here.
            if (colliderRoots.Count == 0)
            {
                ScanForColliders(transform);
            }

            // A collider under two overlapping roots is added twice; duplicates are not filtered.
            foreach (var root in colliderRoots)
            {
                ScanForColliders(root);
            }

            // The cloth only picks up the changed collider list after this update.
            cloth.Process.DataUpdate();
        }

        private void ScanForColliders(Transform root)
        {
            // The buffer is reused across roots to avoid allocating, so it must be emptied before
            // each scan.
            colliderBuffer.Clear();

            root.GetComponentsInChildren(includeInactive, colliderBuffer);

            colliderList.AddRange(colliderBuffer);
        }

        
    }
}
