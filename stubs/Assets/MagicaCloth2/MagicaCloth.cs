// Stand-in for the MagicaCloth2 asset: the cloth component as the project's companion uses it, its serialized
// collider list and the process that takes the cloth's data. Written from the project's calls; no cloth is
// simulated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MagicaCloth2
{
    public class MagicaCloth : ClothBehaviour
    {
        [SerializeField] private ClothSerializeData serializeData = new();
        private readonly ClothProcess process = new();

        public ClothSerializeData SerializeData => serializeData;
        public ClothProcess Process => process;
    }

    [Serializable]
    public class ClothSerializeData
    {
        public ColliderCollisionConstraint.SerializeData colliderCollisionConstraint = new();
    }

    public class ColliderCollisionConstraint
    {
        [Serializable]
        public class SerializeData
        {
            public List<ColliderComponent> colliderList = new();
        }
    }

    public class ClothProcess
    {
        /// How many times the cloth took its serialized data.
        public int dataUpdateCount { get; private set; }

        public void DataUpdate() => dataUpdateCount++;
    }
}
