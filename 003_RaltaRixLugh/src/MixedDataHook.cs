/*
 * Watches several keys under one DataBinding and raises UnityEvents when they change. OnEnable
 * registers FireEvents with DataBinder for each key that resolves and maps its end point id back
 * to the key. OnDisable frees the same registrations and clears that map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
    public class MixedDataHook : MonoBehaviour
    {
        [Serializable]
        public class StringEvent : UnityEvent<string>
        {
            
        }
        
        public DataBinding binding;
        public List<string> keys;
        [Space]
        public UnityEvent onAnyChange;
        public StringEvent onPointChange;

        Dictionary<object, string> cache = new Dictionary<object, string>();

        private void OnEnable()
        {
            foreach (var k in keys)
            {
                var ep = binding.point[k];
                if (ep.isValid)
                {
                    // The callback receives only an EndPoint, so its id is mapped back to the key
                    // name; two keys with the same id make Add throw.
                    cache.Add(((EndPoint) ep).id, k);
                    DataBinder.I.Bind(ep, FireEvents);
                }
            }
        }

        private void OnDisable()
        {
            foreach (var k in keys)
            {
                var ep = binding.point[k];
                if (ep.isValid)
                {
                    DataBinder.I.Free(ep, FireEvents);
                }
            }
            
            cache.Clear();
        }

        private void FireEvents(EndPoint point)
        {
            onAnyChange?.Invoke();
            onPointChange?.Invoke(cache[point.id]);
        }

        
        
    }
}
