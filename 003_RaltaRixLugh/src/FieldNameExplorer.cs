/*
 * Explores a widget without a FieldMap: its Transform is a container whose only key is null,
 * leading to the IField component on the same GameObject, and that field is a literal read through
 * IControl and written through IDisplay. Mismatched reads and writes give null, default or false
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh
{
    public class FieldNameExplorer : IDataExplorer
    {
        private static IDataExplorer _instance;
        public static IDataExplorer I => _instance ??= new FieldNameExplorer();
        
        public int Count(object pointer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only the null key is known: it is the widget's own field.
        /// </summary>
        public DataPoint Key(object pointer, string key, DataPoint parent)
        {
            if (key != null || !(pointer is Transform widget))
            {
                return DataPoint.INVALID;
            }

            // Takes the IField component found on the widget; with none the point is INVALID, and
            // the child's path is the null key.
            var field = widget.GetComponent<IField>();
            return field == null ? DataPoint.INVALID : new DataPoint(field, this, parent, key);
        }

        public DataPoint Idx(object pointer, int index, DataPoint parent)
        {
            throw new NotImplementedException();
        }

        public object Get(object pointer)
        {
            if (!(pointer is IControl control))
            {
                return null;
            }

            return control.value;
        }

        /// <summary>
        /// A field that is not a control of the requested T reads as default(T).
        /// </summary>
        public T Get<T>(object pointer)
        {
            if (!(pointer is IControl<T> control))
            {
                return default;
            }
            
            return control.value;
        }

        public bool Set<T>(object pointer, T value)
        {
            return pointer is IDisplay<T> display && display.Set(value);
        }

        public bool Set(object pointer, DataPoint point)
        {
            return pointer is IField field && field.Set(point);
        }

        /// <summary>
        /// A field is a leaf; the widget holding fields is a keyed container.
        /// </summary>
        public DataType DataType(object pointer)
        {
            return pointer is IField ? Lugh.DataType.LITERAL : Lugh.DataType.DICTIONARY;
        }

        /// <summary>
        /// Enumeration lists nothing even though Key resolves the null key, so callers walking Keys
        /// never reach the field.
        /// </summary>
        public IEnumerable<string> Keys(object pointer)
        {
            return Array.Empty<string>();
        }

        public bool Contains(object pointer, object key)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<int> Indices(object pointer)
        {
            throw new NotImplementedException();
        }

        public IList<T> AsList<T>(object pointer)
        {
            throw new NotImplementedException();
        }

        public IDictionary<string, T> AsDict<T>(object pointer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// There is no pointer check here, so the Transform itself also gets an end point, with
        /// both flags false.
        /// </summary>
        public EndPoint AsEndPoint(DataPoint source, object pointer)
        {
            return new EndPoint(pointer, 
                source, 
                pointer is IControl, 
                pointer is IDisplay);
        }

    }
}
