/*
 * Explores a FieldMap widget: an IFieldMapper pointer is a dictionary keyed by field name, and
 * each IField it returns is a literal leaf. Reads need the field to be a control and throw
 * otherwise, writes need it to be a display of the value's type, and an end point uses the field
 * itself as its id.
 */
using System;
using System.Collections.Generic;

namespace RaltaRix.Lugh
{
    public class FieldMapExplorer : IDataExplorer
    {

        private static IDataExplorer _instance;
        public static IDataExplorer I => _instance ??= new FieldMapExplorer();

        public static DataPoint Build(IField field)
        {
            return new DataPoint(field, I, DataPoint.INVALID, field.gameObject.name);
        }

        public int Count(object pointer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A key the mapper has no field for gives INVALID; a found field becomes the pointer and
        /// the key becomes the path.
        /// </summary>
        public DataPoint Key(object pointer, string key, DataPoint parent)
        {
            if (((IFieldMapper) pointer).Field(key) == null)
            {
                return DataPoint.INVALID;
            }
            
            return new DataPoint(((IFieldMapper) pointer).Field(key), this, parent, key);
        }

        public DataPoint Idx(object pointer, int index, DataPoint parent)
        {
            throw new NotImplementedException();
        }

        public object Get(object pointer)
        {
            if (pointer is IControl control)
            {
                return control.value;
            }

            // Reaching here means the pointer is not a control, for example a display-only field
            // or the mapper itself.
            throw new ArgumentException();
        }

        /// <summary>
        /// Setting a mapper hands the whole point to its SetBinding; any other pointer is cast to
        /// IField and given the point.
        /// </summary>
        public bool Set(object pointer, DataPoint point)
        {
            if (!(pointer is IFieldMapper mapper))
            {
                return ((IField) pointer).Set(point);
            }
            
            return mapper.SetBinding(point);

        }
        public T Get<T>(object pointer)
        {
            if (pointer is IControl<T> control)
            {
                return control.value;
            }

            throw new ArgumentException();
        }

        public bool Set<T>(object pointer, T value)
        {
            return pointer is IDisplay<T> display && display.Set(value);
        }

        /// <summary>
        /// Every pointer that is not a field, including the mapper, counts as a dictionary.
        /// </summary>
        public DataType DataType(object pointer)
        {
            if (pointer is IField)
            {
                return Lugh.DataType.LITERAL;
            }
            
            return Lugh.DataType.DICTIONARY;
        }

        public IEnumerable<string> Keys(object pointer)
        {
            return ((IFieldMapper) pointer).Keys();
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
        /// Only fields get end points, and a mapper yields INVALID; readable means the field is a
        /// control, writable that it is a display.
        /// </summary>
        public EndPoint AsEndPoint(DataPoint source, object pointer)
        {
            if (!(pointer is IField field))
            {
                return EndPoint.INVALID;
            }
            
            return new EndPoint(pointer, source, 
                pointer is IControl, 
                pointer is IDisplay);
        }
    }
    
    [Serializable]
    public class IFieldMapperProxy : IProxy<IFieldMapper, IFieldMapperProxy> {}
}
