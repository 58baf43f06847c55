/*
 * An immutable handle that pairs a target object with the IDataExplorer that knows how to
 * navigate, read and write it. The indexers ask the explorer for child points, so a path is walked
 * one step at a time and an unknown step yields INVALID. Writes go through the explorer, and
 * DataBinder.I.Signal is raised for this point only when the explorer reports a change. Equality
 * and hashing use explorer and pointer only, not path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh
{
    /// <summary>
    /// Wraps a literal or container and provides a uniform access class for data reading and writing.
    /// </summary>
    public readonly struct DataPoint
    {
        /// <summary>
        /// The default struct has isValid false and explorer null, so indexers give INVALID, Keys
        /// and Indices are empty and Get&lt;T&gt; returns default, while Count, Get(), Set, AsList,
        /// AsDict and the EndPoint conversion need a valid point.
        /// </summary>
        public static readonly DataPoint INVALID = new DataPoint();
        
        public readonly IDataExplorer explorer;
        public readonly object pointer;
        private readonly string path;

        public readonly bool isValid;

        /// <summary>
        /// A widget carrying a FieldMap is explored through that map; any other widget is wrapped
        /// itself and explored by FieldNameExplorer, whose only key is null. The widget name
        /// becomes the path.
        /// </summary>
        public static DataPoint Build(RectTransform widget)
        {
            var map = widget.GetComponent<FieldMap>();
            if (map != null)
            {
                return new DataPoint(map, FieldMapExplorer.I, default, widget.name);
            }
            else
            {
                return new DataPoint(widget, FieldNameExplorer.I, default, widget.name);
            }
        }
        
        public static DataPoint Build(IField field)
        {
            return new DataPoint(field, FieldMapExplorer.I, default, field.gameObject.name);
        }
        
        /// <summary>
        /// The current argument is not kept; ToString returns the path.
        /// </summary>
        public DataPoint(object pointer, IDataExplorer explorer, DataPoint current, string path = null)
        {
            // Only this constructor sets isValid, so any default(DataPoint) stays invalid.
            this.isValid = true;
            this.explorer = explorer;
            this.pointer = pointer;
            this.path = path;
        }
        public IEnumerable<int> Indices() => explorer?.Indices(pointer) ?? Array.Empty<int>();
        public IEnumerable<string> Keys() => explorer?.Keys(pointer) ?? Array.Empty<string>();
        public int Count() => explorer.Count(pointer);

        public DataPoint this[int idx] 
            => explorer?.Idx(pointer, idx, this) ?? INVALID;

        public DataPoint this[string key]
            => explorer?.Key(pointer, key, this) ?? INVALID;

        /// <summary>
        /// Unlike isLiteral, which is false for an invalid point, dataType reports LITERAL when
        /// there is no explorer.
        /// </summary>
        public DataType dataType => explorer?.DataType(pointer) ?? DataType.LITERAL;
        
        public bool isContainer => isValid && !isLiteral;
        public bool isLiteral => isValid && explorer.DataType(pointer) == DataType.LITERAL;
        public bool isArray => isValid && explorer.DataType(pointer) == DataType.ARRAY;
        public bool isDictionary => isValid && explorer.DataType(pointer) == DataType.DICTIONARY;

        public object Get() => explorer.Get(pointer);

        public T Get<T>() => isValid ? explorer.Get<T>(pointer) ?? default : default;
        
        
        /// <summary>
        /// The result comes from the explorer; ReflectionExplorer, for instance, returns false when
        /// the new value equals the stored one, so an unchanged value raises no signal.
        /// </summary>
        public bool Set<T>(T value)
        {
            var result = explorer.Set(pointer, value);
            if (result)
                DataBinder.I.Signal(this);
            return result;
        }

        public bool Set(DataPoint value)
        {
            var result = explorer.Set(pointer, value);
            if (result)
                DataBinder.I.Signal(this);
            return result;
        }

        public IList<T> AsList<T>() => explorer.AsList<T>(pointer);
        public IDictionary<string, T> AsDict<T>() => explorer.AsDict<T>(pointer);

        public static implicit operator EndPoint(DataPoint dataPoint)
        {
            return dataPoint.explorer.AsEndPoint(dataPoint, dataPoint.pointer);
        }

        public override string ToString()
        {
            return path;
        }

        public override bool Equals(object obj)
        {
            if (obj is DataPoint other)
            {
                // Two points reaching the same target by different paths are equal; an Accessor
                // pointer, being a struct, compares by its field values, so accessors on the same
                // owner and member match.
                return (pointer?.Equals(other.pointer) ?? other.pointer == null) 
                       && (explorer?.Equals(other.explorer) ?? other.explorer == null);
            }

            return false;
        }

        public bool Equals(DataPoint other)
        {
            return Equals(explorer, other.explorer) && Equals(pointer, other.pointer);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(explorer, pointer);
        }
    }
}
