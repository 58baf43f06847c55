/*
 * One-way counterpart of ControlMapping: the proxy only has to give a display of T, and
 * DataToField reads the point as T and shows it; nothing is written back.
 */
using System;
using UnityEngine;

namespace RaltaRix.Lugh
{
    [Serializable]
    public class DisplayMapping<T, TProxy> : IDisplayMapping<T>
        where TProxy : IProxy<IDisplay<T>, TProxy>, new()
    {
        [SerializeField] protected string _key;
        public string key => _key;
        
        [SerializeField] protected TProxy _field;

        public IField field => _field.value;
        public IDisplay<T> display => _field.value;

        public void DataToField(DataPoint data)
        {
            this.display.Set(data.Get<T>());

        }
    }
}
