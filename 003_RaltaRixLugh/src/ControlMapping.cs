/*
 * Pairs a key with a proxied two-way control of T: DataToField reads the point as T and shows it
 * in the control, and FieldToData writes the control's current value back into the point, which
 * raises DataBinder.I.Signal only when that write reports a change.
 */
using System;
using UnityEngine;

namespace RaltaRix.Lugh
{
    [Serializable]
    public class ControlMapping<T, TProxy> : IControlMapping<T>
    where TProxy : IProxy<IControl<T>, TProxy>, new()
    {
        [SerializeField] protected string _key;
        public string key => _key;
        
        [SerializeField] protected TProxy _field;

        public IField field => _field.value;
        public IDisplay<T> display => _field.value;

        public void DataToField(DataPoint data)
        {
            ((IDisplay<T>) this._field.value).Set(data.Get<T>());

        }
        
        public IControl<T> control => this._field.value;
        
        public void FieldToData(DataPoint data)
        {
            data.Set(this._field.value.value);
           
        }
    }
}
