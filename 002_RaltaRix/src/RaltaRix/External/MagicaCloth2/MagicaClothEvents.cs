using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.External.MagicaCloth2
{
    public class MagicaClothEvents : MonoBehaviour
    {
        //  When this component is enabled or disabled the colliders
        //  of the companions on it and its parents are scanned again.
        public bool colliderRefresh = true;

        
        private List<MagicaClothCompanion> companions = new();

        void OnEnable()
        {
            companions.Clear();
            // Inactive parents are included, and the list is kept so that disabling refreshes the
            // same companions that enabling found.
            GetComponentsInParent(true, companions);

            if (colliderRefresh)
            {
                foreach (var c in companions)
                {
                    c.RebuildCollidersList();
                }
            }
        }

        void OnDisable()
        {
            if (colliderRefresh)
            {
                foreach (var c in companions)
                {
                    c.RebuildCollidersList();
                }
            }
        }
    }
}
