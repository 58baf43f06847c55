/*
 * A ScriptableObject base that is both a data source and the explorer of its own flat root; the
 * root point is the empty string, with this as explorer and the asset name as path. Subclasses
 * list keys and answer lookups through three overridable hooks, which by default give nothing. Key
 * tries the read-only hook first, then the read-write one, and hands what it finds to
 * ReflectionExplorer for deeper navigation and access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh
{
    public abstract class FlatDataSourceBase : ScriptableObject, IDataSource, IDataExplorer
    {
        protected virtual IEnumerable<string> Keys()
        {
            return Array.Empty<string>();
        }

        protected virtual object GetRO(string key)
        {
            return null;
        }

        protected virtual (object, string) GetRW(string key)
        {
            return (null, null);
        }
        
        public DataPoint root =>
            new DataPoint("", this, default, base.name);

        public int Count(object pointer)
        {
            throw new NotImplementedException();
        }

        public DataType DataType(object pointer)
        {
            return global::RaltaRix.Lugh.DataType.DICTIONARY;
        }

        public IEnumerable<string> Keys(object pointer)
        {
            return Keys();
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

        public EndPoint AsEndPoint(DataPoint source, object pointer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The pointer is ignored, since only the root is explored here. A non-null GetRO value is
        /// wrapped directly, so a literal from it throws on any write in ReflectionExplorer; GetRW
        /// names an owner and member, e.g. (this, "_hp"), and gets a reflection accessor that can
        /// be written, or a static member when the owner is a Type.
        /// </summary>
        public DataPoint Key(object pointer, string key, DataPoint parent)
        {
            var ro = GetRO(key);
            if (ro != null)
            {
                return new DataPoint(ro, ReflectionExplorer.I, parent, key);
            }

            var rw = GetRW(key);
            if (!string.IsNullOrEmpty(rw.Item2))
            {
                return ReflectionExplorer.Build(rw.Item1, rw.Item2, parent, key);
            }
            
            return DataPoint.INVALID;
        }

        public DataPoint Idx(object pointer, int index, DataPoint parent)
        {
            throw new NotImplementedException();
        }

        public object Get(object pointer)
        {
            throw new NotImplementedException();
        }

        public bool Set(object pointer, DataPoint point)
        {
            throw new NotImplementedException();
        }

        public T Get<T>(object pointer)
        {
            throw new NotImplementedException();
        }

        public bool Set<T>(object pointer, T value)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Serializable proxy through which DataBinding holds its source, read via value.
    /// </summary>
    [Serializable]
    public class IDataSourceProxy : IProxy<IDataSource, IDataSourceProxy> { }
}
