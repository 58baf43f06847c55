/*
 * Navigates plain .NET objects by reflection: lists are arrays, dictionaries and other non-literal
 * objects are dictionaries, and a few primitive types plus string are literals. When navigation
 * reaches a container, the child point wraps that container itself; when it reaches a literal, it
 * wraps an Accessor holding the owner plus the member, key or index, so reads and writes go back
 * to where the value lives. Only Accessor pointers can be written, and a write that leaves the
 * value unchanged returns false. End point ids are the container itself or an owner-and-name pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Object = System.Object;

namespace RaltaRix.Lugh
{
    public class ReflectionExplorer : IDataExplorer
    {
        /// <summary>
        /// Both visibility flags are set so private and public members are found; ALL_FLAGS joins
        /// instance and static for Keys.
        /// </summary>
        private const BindingFlags INSTANCE_FLAGS = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private const BindingFlags STATIC_FLAGS = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        private const BindingFlags ALL_FLAGS = INSTANCE_FLAGS | STATIC_FLAGS;
        
        /// <summary>
        /// Identifies an accessor's end point by owner and member name, so separate Accessor values
        /// reaching the same member share one id.
        /// </summary>
        private struct EndPointId
        {
            public object owner;
            public string field;

            public override bool Equals(object obj)
            {
                if (obj is EndPointId id)
                {
                    // The owner must be the same reference (== on object), while the name is
                    // compared by value; static accessors have a null owner, so they match by name
                    // alone.
                    if (id.owner == this.owner)
                    {
                        return id.field.Equals(field);
                    }
                } 
                
                return false;
            }

            public bool Equals(EndPointId other)
            {
                return Equals(owner, other.owner) && field == other.field;
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(owner, field);
            }
        }
        
        /// <summary>
        /// Records where a literal lives: an owner plus fieldInfo or propertyInfo for a member, key
        /// for a dictionary entry, or idx for a list slot. GetValue and SetValue check field,
        /// property, dictionary, then list.
        /// </summary>
        private struct Accessor
        {
            public object owner;
            public string key;
            public int idx;
            public FieldInfo fieldInfo;
            public PropertyInfo propertyInfo;
        }

        private static IDataExplorer _instance;

        /// <summary>
        /// Wraps the object itself with no parent and a null path, so ToString on the point gives
        /// null.
        /// </summary>
        public static DataPoint Build(object pointer)
        {
            return new DataPoint(pointer, I, DataPoint.INVALID);
        }

        public static DataPoint Build(object pointer, string varName, string path = null)
        {
            return Build(pointer, varName, DataPoint.INVALID, path);
        }

        /// <summary>
        /// Passing a Type selects its static members and leaves the owner null; e.g.
        /// Build(typeof(Foo), "count") gives an accessor that reads and writes Foo's static count.
        /// A null pointer or empty name gives INVALID.
        /// </summary>
        public static DataPoint Build(object pointer, string varName, DataPoint parent, string path = null)
        {
            if(pointer == null 
               || string.IsNullOrEmpty(varName))
            {
                return DataPoint.INVALID;
            }

            bool pointerIsType = pointer is Type;
            var fieldInfo = GetFieldInfo(pointer, varName, !pointerIsType);
            var propertyInfo = GetPropertyInfo(pointer, varName, !pointerIsType);
            // A name the type does not have gives no point to read or write.
            if (fieldInfo == null && propertyInfo == null)
            {
                return DataPoint.INVALID;
            }
            
            return new DataPoint(new Accessor()
            {
                owner = pointerIsType ? null : pointer,
                fieldInfo = fieldInfo,
                propertyInfo = propertyInfo
            }, I, parent, path);
        }

        public static IDataExplorer I => _instance ??= new ReflectionExplorer();

        private static FieldInfo GetFieldInfo(object pointer, string varName, bool instanced)
        {
            if (pointer == null)
            {
                return null;
            }

            // A Type pointer is searched as itself rather than as System.Type.
            var t = pointer as Type ?? pointer.GetType();

            BindingFlags bindingFlags = instanced ? INSTANCE_FLAGS : STATIC_FLAGS;

            FieldInfo fieldInfo = t.GetAllFields(bindingFlags)
                .FirstOrDefault(fi => fi.Name == varName);
            
            return fieldInfo;
        }
        
        private static PropertyInfo GetPropertyInfo(object pointer, string varName, bool instanced)
        {
            if (pointer == null)
            {
                return null;
            }
            
            var t = pointer as Type ?? pointer.GetType();

            BindingFlags bindingFlags = instanced ? INSTANCE_FLAGS : STATIC_FLAGS;

            PropertyInfo propertyInfo = t.GetAllProperties(bindingFlags)
                .FirstOrDefault(fi => fi.Name == varName);

            return propertyInfo;
        }

        public IEnumerable<string> Keys(object pointer)
        {
            // Lists, literals and Accessors have no keys.
            if (DataType(pointer) != Lugh.DataType.DICTIONARY)
            {
                return Array.Empty<string>();
            }

            // A dictionary lists its keys; any other object lists its instance and static fields and
            // properties, non-public ones included.
            if (pointer is IDictionary dictionary)
            {
                // Keys are converted with ToString, so an int key 5 is listed as "5".
                return dictionary.Keys.Cast<object>().Select(k => k.ToString());
            }

            // Field names come before property names.
            return pointer.GetType().GetAllFields(ALL_FLAGS)
                .Select(fi => fi.Name)
                .Concat(pointer.GetType().GetAllProperties(ALL_FLAGS)
                .Select(fi => fi.Name));
        }

        public IEnumerable<int> Indices(object pointer)
        {
            if (DataType(pointer) != Lugh.DataType.ARRAY)
            {
                return Array.Empty<int>();
            }

            // The cast holds because DataType gives ARRAY only for IList pointers; indices run
            // from 0 to Count-1.
            var collection = ((IList) pointer);
            
            return BuildIndices(collection.Count);
        }

        private IEnumerable<int> BuildIndices(int count)
        {
            return Enumerable.Range(0, count);
        }

        public int Count(object pointer)
        {
            switch (this.DataType(pointer))
            {
                case Lugh.DataType.ARRAY:
                    return ((IList) pointer).Count;
                case Lugh.DataType.DICTIONARY:
                    // A dictionary counts its entries; any other object counts its field and
                    // property names, static and non-public included. Literals and Accessors count
                    // as 0.
                    return pointer is IDictionary dictionary ? dictionary.Count : Keys(pointer).Count();
                default:
                    return 0;
            }
        }

        public DataPoint Key(object pointer, string key, DataPoint parent)
        {
            if (DataType(pointer) != Lugh.DataType.DICTIONARY)
            {
                return DataPoint.INVALID;
            }

            if (pointer is IDictionary dictionary)
            {
                // A container value is wrapped itself so navigation continues into it; a literal,
                // such as an int under "hp", gets an Accessor on the dictionary and key so writes
                // land back in the dictionary.
                if (this.DataType(dictionary[key]) != Lugh.DataType.LITERAL)
                {
                    return new DataPoint(((IDictionary) pointer)[key], this, parent, key);
                }
                else
                {
                    return new DataPoint(
                        new Accessor() {owner = pointer, key = key},
                        this, 
                        parent, key);
                }
            }

            {
                // Only instance members are looked up here, so an object's static members are
                // reachable only through Build with its Type.
                var fieldInfo = GetFieldInfo(pointer, key, true);
                var propertyInfo = GetPropertyInfo(pointer, key, true);
                if (fieldInfo == null && propertyInfo == null)
                {
                    return DataPoint.INVALID;
                }

                // If the field is missing or holds null, the property is read instead.
                var initialValue = fieldInfo?.GetValue(pointer)
                                   ?? propertyInfo?.GetValue(pointer);

                // A non-null container, e.g. a List<int> member, is wrapped itself; a literal or
                // null member becomes an Accessor, so a null object member can be written but not
                // navigated into.
                if ((DataType(initialValue) != Lugh.DataType.LITERAL) && initialValue != null)
                {
                    return new DataPoint(initialValue, this, parent, key);
                }

                return new DataPoint(
                    new Accessor()
                        {owner = pointer, fieldInfo = fieldInfo, propertyInfo = propertyInfo}, 
                    this, 
                    parent, 
                    key);
            }
        }

        public DataPoint Idx(object pointer, int idx, DataPoint parent)
        {
            if (DataType(pointer) != Lugh.DataType.ARRAY)
            {
                return DataPoint.INVALID;
            }

            if (!(pointer is IList list))
            {
                return DataPoint.INVALID;
            }

            // Indices at or past Count give INVALID, e.g. idx 3 on a three-item list.
            if (idx >= list.Count)
            {
                return DataPoint.INVALID;
            }

            object s = list[idx];
            // As with keys, a container element is wrapped itself, and a literal element gets an
            // Accessor on the list and index whose path is the index text, e.g. "2".
            if (this.DataType(s) != Lugh.DataType.LITERAL)
            {
                return new DataPoint(list[idx], this, parent, idx.ToString());
            }
            else
            {
                return new DataPoint(
                    new Accessor(){owner = pointer, idx = idx}, 
                    this, 
                    parent, 
                    idx.ToString());
            }

        }

        public object Get(object pointer)
        {
            if (pointer is Accessor acc)
            {
                return this.GetValue<object>(acc);
            }

            // A pointer that is not an Accessor is its own value.
            return pointer;
        }

        public bool Set(object pointer, DataPoint point)
        {
            // Copies the other point's current value, read through that point's own explorer.
            return this.Set(pointer, point.Get());
        }

        public T Get<T>(object pointer)
        {
            if (pointer is Accessor acc)
            {
                return this.GetValue<T>(acc);
            }

            // This is a direct cast, so a boxed int read as long throws.
            return (T) pointer;
        }

        public bool Set<T>(object pointer, T value)
        {
            if (pointer is Accessor acc)
            {
                return SetValue(acc, value);
            }
            
            // Only Accessors are writable; a pointer holding a container or literal directly
            // throws with its category.
            switch (this.DataType(pointer))
            {
                case Lugh.DataType.ARRAY:
                    throw new InvalidOperationException("Attempting to write over an array datapoint");
                case Lugh.DataType.DICTIONARY:
                    throw new InvalidOperationException("Attempting to write over a dictionary datapoint");
                case Lugh.DataType.LITERAL:
                    throw new InvalidOperationException("Attempting to write over a read-only literal datapoint");
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        public DataType DataType(object pointer)
        {
            // Order matters: an Accessor, a struct, is checked first because it would otherwise
            // fall through to DICTIONARY, and a list that is also a dictionary counts as ARRAY.
            if (pointer is Accessor)
            {
                return Lugh.DataType.LITERAL;
            }
            else if (pointer is IList)
            {
                return Lugh.DataType.ARRAY;
            }
            else if (pointer is IDictionary)
            {
                return Lugh.DataType.DICTIONARY;
            }
            else if (IsLiteral(pointer))
            {
                return Lugh.DataType.LITERAL;
            }
            else
            {
                // Everything else, including null, enums and numeric types not listed in
                // IsLiteral, is treated as a keyed object.
                return Lugh.DataType.DICTIONARY;
            }
        }

        public IList<T> AsList<T>(object pointer)
        {
            // Gives null unless the pointer itself implements the generic interface; an Accessor
            // always gives null.
            return pointer as IList<T>;
        }

        public IDictionary<string, T> AsDict<T>(object pointer)
        {
            return pointer as IDictionary<string, T>;
        }

        public EndPoint AsEndPoint(DataPoint source, object pointer)
        {
            //Accessors are members NOT instances so we use the id of the owner and the name as the id
            //Instances should be used as the endpoint id themselves
            //We also need to be able to identify from the endpoint which field name it belongs to after determining pointer
            //type
            if (pointer is Accessor acc)
            {
                EndPointId id = new EndPointId() {owner = acc.owner, field = GetName(acc)};
                // Fields, dictionary entries and list slots are both readable and writable; a
                // property follows CanRead and CanWrite.
                return new EndPoint(id, source, 
                    acc.propertyInfo == null || acc.propertyInfo.CanRead, 
                    acc.propertyInfo == null || acc.propertyInfo.CanWrite);
            }
            else if (IsLiteral(pointer))
            {
                throw new NotImplementedException();
            }
            else
            {
                // A container is identified by its own instance and is marked readable but not
                // writable.
                return new EndPoint(pointer, source, true, false);
            }
        }

        private bool IsLiteral(object pointer)
        {
            // Only these seven types count as literals; without the string check, a string would
            // be treated as an object with members.
            return  pointer is int || 
                    pointer is float ||
                    pointer is uint ||
                    pointer is long ||
                    pointer is double ||
                    pointer is string ||
                    pointer is bool;
        }

        private T GetValue<T>(Accessor accessor)
        {
            if (accessor.fieldInfo != null)
            {
                // Casting unboxes, so T must match the stored type; e.g. an int field read as
                // float throws.
                return (T)accessor.fieldInfo.GetValue(accessor.owner);
            }
            else if (accessor.propertyInfo != null)
            {
                return (T)accessor.propertyInfo.GetValue(accessor.owner);
            }
            else if (accessor.owner is IDictionary dictionary)
            {
                return (T)dictionary[accessor.key];
            }
            else if (accessor.owner is IList array)
            {
                return (T)array[accessor.idx];
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        
        private bool SetValue<T>(Accessor accessor, T value)
        {
            if (accessor.fieldInfo != null)
            {
                object oldValue = accessor.fieldInfo.GetValue(accessor.owner);
                // An unchanged value returns false without writing. Comparer<object>.Default
                // compares through the old value's IComparable, so a non-null stored value must be
                // comparable with the new one or Compare throws, while a null old value never
                // counts as equal.
                if(Comparer<object>.Default.Compare(oldValue, value) == 0)
                {
                    return false;
                }
                
                accessor.fieldInfo.SetValue(accessor.owner, value);
                return true;
            }
            else if (accessor.propertyInfo != null)
            {
                object oldValue = accessor.propertyInfo.GetValue(accessor.owner);
                if(Comparer<object>.Default.Compare(oldValue, value) == 0)
                {
                    return false;
                }
                accessor.propertyInfo.SetValue(accessor.owner, value);
                return true;
            }
            else if (accessor.owner is IDictionary dictionary)
            {
                // Dictionary and list slots use Equals instead, so they need no IComparable.
                if (Equals(dictionary[accessor.key], value))
                {
                    return false;
                }
                dictionary[accessor.key] = value;
                return true;
            }
            else if (accessor.owner is IList array)
            {
                if (Equals(array[accessor.idx], value))
                {
                    return false;
                }
                array[accessor.idx] = value;
                return true;
            }
            else
            {
                return false;
            }
        }

        private string GetName(Accessor accessor)
        {
            // A list index is checked first, then a dictionary key, then a field or property name;
            // e.g. a slot at index 2 is named "2".
            if (accessor.owner is IList)
            {
                return accessor.idx.ToString();
            }
            else if (accessor.owner is IDictionary)
            {
                return accessor.key;
            }
            else
            {
                return accessor.fieldInfo?.Name ?? accessor.propertyInfo?.Name;
            }
        }
    }
}
