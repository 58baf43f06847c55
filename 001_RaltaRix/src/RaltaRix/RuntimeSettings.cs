/*
 * Lazily loads one shared instance per settings type, using the Resources name from that type's
 * SettingsFileAttribute.
 */
using System.IO;
using UnityEngine;

namespace RaltaRix
{
    public abstract class RuntimeSettings<TSelfType> : ScriptableObject where TSelfType : RuntimeSettings<TSelfType>
    {
        private static TSelfType _instance = null;
        
        protected abstract string dialogPath { get; }
        protected abstract string dialogLabel { get; }
        
        protected virtual void Initialize()
        {
        }

        public static TSelfType I
        {
            get
            {
                // A destroyed asset compares equal to null here, and a failed load leaves null, so
                // both retry on the next access.
                if (_instance != null)
                    return _instance;
                _instance = LoadOrCreate();
                return _instance;
            }
        }
        
        private static TSelfType LoadOrCreate()
        {
            if (_instance != null)
                return _instance;

            var type = typeof(TSelfType);
            
            var bindings = ReflectionUtils.GetAttribute<SettingsFileAttribute>(type);

            var file = Path.Combine("Settings/Runtime/Resources/", $"{bindings.storageKey}.asset");
            
            // Yields null when no asset of that name and type is under a Resources folder.
            _instance = Resources.Load<TSelfType>(bindings.storageKey);

            return _instance;
        }
    }
}
