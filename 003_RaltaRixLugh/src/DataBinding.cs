/*
 * Resolves a serialized data source plus a path into a DataPoint every time point is read, with
 * nothing cached. Indexers, an implicit conversion and extension helpers let a binding stand
 * wherever a point is used.
 */
using System;
using UnityEngine;

namespace RaltaRix.Lugh
{
    [Serializable]
    public class DataBinding
    {
        [SerializeField] private IDataSourceProxy _dataSource;

        public string path;
        public bool isSet => dataSource != null;
        public IDataSource dataSource => _dataSource.value;
        
        public DataPoint point
        {
            get
            {
                if (dataSource == null)
                {
                    return DataPoint.INVALID;
                }
                
                // Any path Int32.TryParse accepts, such as "3" or "-1", is used as an index, so a
                // purely numeric key can never be looked up by name; "hp" goes to root["hp"].
                if(path == "")
                {
                    return dataSource.root;
                }
                else if (Int32.TryParse(path, out int idx))
                {
                    return dataSource.root[idx];
                }
                else
                {
                    return dataSource.root[path];
                }
            }
        }
        
        public static implicit operator DataPoint(DataBinding b)
        {
            return b.point;
        }

        public DataPoint this[int idx] => point[idx];
        public DataPoint this[string key] => point[key];
    }

    public static class DataBindingX
    {
        public static int Count(this DataBinding binding) => binding.point.Count();
        public static T Get<T>(this DataBinding binding) => binding.point.Get<T>();
        public static void Get<T>(this DataBinding binding, Action<T> setter)
        {
            setter.Invoke(binding.point.Get<T>());
        }
        public static void Set<T>(this DataBinding binding, T value)
        {
            // Set alone tolerates a null binding and then does nothing; the other helpers
            // dereference the binding.
            binding?.point.Set(value);
        }
    }
}
