using System;
using RaltaRix.Internal;
using UnityEngine;

namespace RaltaRix
{
    /// <summary>
    /// SELF represents this exact class deriving from IProxy. IE: class SomeProxy : IProxy<SomeClass, SomeProxy>
    /// This is a CRTP pattern. 
    /// If you want to make your own proxy you should include: 
    ///
    /// [Serializable]
    /// sealed class SomeProxy : IProxy<SomeClass, SomeProxy> {/* Nothing Special Here*/}
    ///
    /// </summary>
    [Serializable]
    public abstract class IProxy<T, TSelf> : IProxyInternal, IProxyDirect<T> where T : class where TSelf : IProxy<T, TSelf>, new()
    {
        /// <summary>
        /// Nested list type, so a serializable list of this proxy can be declared as
        /// SomeProxy.IList.
        /// </summary>
        [Serializable]
        public class IList : IProxyInnerList<T, TSelf> { }

        /// <summary>
        /// The backend field for the underlying reference.
        /// Because a value can be either a Unity Object or a plain instance, it is cached here once resolved.
        /// </summary>
        protected T interfaceRef;

        /// <summary>
        /// trigger runs only when the value actually changes, compared with Equals.
        /// </summary>
        public void Set(T value, Action trigger)
        {
            // Reads through the value getter, which clears a destroyed Unity object first.
            if (Equals(this.value, value))
                return;

            this.value = value;
            trigger?.Invoke();
        }
        
        /// <summary>
        /// Retrieves or sets the underlying referenced value, handling both Unity Objects and POCOs seamlessly.
        /// </summary>
        public T value
        {
            get
            {
                // A Unity object that compares equal to null (destroyed or missing) and is not
                // plain-object backed drops the cached reference, so stale interfaces are never
                // returned.
                if (unityBackend == null && !isPocoBacked)
                {
                    interfaceRef = null; unityBackend = null;
                    return null;
                }

                if (interfaceRef != null) return interfaceRef;
                return interfaceRef = unityBackend as T;
            }
            set
            {
                // The cache and the serialized Unity field are set together; isPocoBacked is true
                // only for a non-null value that is not a Unity object.
                interfaceRef = value;
                unityBackend = interfaceRef as UnityEngine.Object;
                isPocoBacked = value != null && unityBackend == null;
            }
        }

        /// <summary>
        /// Retrieves or sets the underlying referenced value, handling both Unity Objects and POCOs seamlessly.
        /// Does not initialize value to wrapped type, meaning it is safe to use on uninitialized references.
        /// </summary>
        public T unsafeValue
        {
            // Skips the destroyed-object check in value, so it can return a reference to a
            // destroyed Unity object.
            get
            {
                if (interfaceRef != null) return interfaceRef;
                return interfaceRef = unityBackend as T;
            }
            set
            {
                interfaceRef = value;
                unityBackend = interfaceRef as UnityEngine.Object;
                isPocoBacked = value != null && unityBackend == null;
            }
        }
    }
}
