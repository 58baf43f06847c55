// Stand-in for UnityEngine.Events: UnityEvent with 0 to 2 arguments and its runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// Instantiate copies an event without its runtime listeners, as Unity does.
        internal UnityEventBase CloneFor(Func<Object, Object> remap) => (UnityEventBase)Activator.CreateInstance(GetType());
    }

    [Serializable]
    public abstract class UnityEventCalls<TAction> : UnityEventBase where TAction : Delegate
    {
        /// <summary>
        /// Only runtime listeners exist in this stub; Unity events also call the persistent
        /// listeners set in the inspector.
        /// </summary>
        private readonly List<TAction> listeners = new();
        public void AddListener(TAction call) => listeners.Add(call);
        public void RemoveListener(TAction call) => listeners.Remove(call);
        protected void Each(Action<TAction> call)
        {
            foreach (var listener in listeners.ToArray()) call(listener);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventCalls<UnityAction>
    {
        public void Invoke() => Each(l => l());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventCalls<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) => Each(l => l(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventCalls<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) => Each(l => l(arg0, arg1));
    }
}
