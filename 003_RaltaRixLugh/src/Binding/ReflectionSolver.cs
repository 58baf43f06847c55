/*
 * Shared solver that reads and writes through the object a hook's parent resolves to. It handles
 * IDictionary entries by key, IList entries by index, and otherwise named members via GetValue and
 * SetValue. Find resolves the hook being searched and reports flags for the child. Get and Set
 * resolve the child's parent and act on its key or idx. Children of a FlatDataSource root are
 * passed back to that source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using RaltaRix;

namespace RaltaRix.Lugh.Binding {
	public partial class ReflectionSolver : IDataSolver {

		private static ReflectionSolver _instance;
		/// <summary>
		/// Passed as the binding filter when Keys lists fields and properties, asking for
		/// non-public and static members as well.
		/// </summary>
		private const BindingFlags ALL_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		public static ReflectionSolver I => _instance ??= new ReflectionSolver();

		#region IDataSolver

        /// <summary>
        /// Keys are taken from the value the hook points to.
        /// </summary>
        public IEnumerable<string> Keys(DataHook dataHook) {
	        // that means a non object is given
	        if (dataHook.type != DataType.DICT && dataHook.type != DataType.OBJECT) return Array.Empty<string>();
            object resolved = dataHook.Resolve();
	        return dataHook.type switch {
		        DataType.DICT => ((IDictionary)resolved).Keys.Cast<string>(),
		        DataType.OBJECT => resolved.GetType().GetAllFields(ALL_FLAGS).Select(fi => fi.Name)
		                           .Concat(resolved.GetType().GetAllProperties(ALL_FLAGS).Select(fi => fi.Name)),
		        _ => throw new ArgumentOutOfRangeException()
	        };
        }

        /// <summary>
        /// The parent argument is ignored; Get resolves the parent through the hook.
        /// </summary>
        public object Solve(object parent, DataHook dataHook) => Get<object>(dataHook);
        public bool Find(DataHook hook, string key, [MaybeNullWhen(false)] out IDataSolver solver, out HookFlags flags) {
	        var t = hook.Resolve();
	        solver = this;
	        flags = 0;

	        if (t is IDictionary dict && dict.Contains(key))
		        flags = HookFlags.VALID | HookFlags.READABLE | HookFlags.WRITEABLE;

            // A member match overwrites any flags set by a dictionary key.
            if (t != null && ReflectionUtils.HasDataMember(t.GetType(), key, out var isReadable, out var isWriteable)) 
	            flags = HookFlags.VALID | (isReadable ? HookFlags.READABLE : 0) | (isWriteable ? HookFlags.WRITEABLE : 0);

	        // solver is this even when false is returned.
	        return flags != 0;
        }

        public bool Find(DataHook hook, int idx, [MaybeNullWhen(false)] out IDataSolver solver, out HookFlags flags) {
	        var t = hook.Resolve();
	        solver = this;
	        flags = 0;

	        // For example, with Count 3, idx 2 is found and idx 3 is not.
	        if (t is IList list && list.Count > idx)
		        flags = HookFlags.VALID | HookFlags.READABLE | HookFlags.WRITEABLE;

	        return flags != 0;
        }

        public T Get<T>(DataHook dataHook) {
	        // A child of a flat data source's root is read through that source, which maps its keys.
	        if (dataHook.parent.solver is FlatDataSource) return (T)dataHook.Resolve();
	        
	        var parent = dataHook.parent.Resolve();
	        
	        if (dataHook.key != null) {
		        var dict = parent as IDictionary;

		        // A dictionary missing the key falls through to reading a member of the dictionary
		        // object itself.
		        if (dict is { } && dict.Contains(dataHook.key))
			        return (T)dict[dataHook.key];
		        
		        return parent.GetValue<T>(dataHook.key);
	        }
	        else {
		        var list = parent as IList;
		        // An index past the end yields default(T) rather than throwing.
		        return (list is { } && list.Count > dataHook.idx)
			        ? (T)list[dataHook.idx]
			        : default;
	        }
        }

        public bool Set<T>(DataHook dataHook, T value) {
	        if (dataHook.parent.solver is FlatDataSource flat) return flat.Set(dataHook, value);
	        var parent = dataHook.parent.Resolve();
	        var changed = false;
	        
	        if (dataHook.key != null) {
		        var dict = parent as IDictionary;

		        if (dict is { } && dict.Contains(dataHook.key)) {
			        // The old value is compared before the write, and the write happens even when
			        // the values are equal; the result only reports whether they differed.
			        changed = !Equals(dict[dataHook.key], value);
			        dict[dataHook.key] = value;
		        }
		        else {
			        changed = !Equals(parent.GetValue<T>(dataHook.key), value);
			        parent.SetValue(dataHook.key, value);
		        }
	        }
	        else {
		        var list = parent as IList;
		        // An out-of-range index writes nothing and returns false.
		        if (list is { } && list.Count > dataHook.idx) {
			        changed = !Equals(list[dataHook.idx], value);
			        list[dataHook.idx] = value;
		        }
	        }
	        
	        return changed;
        }

        #endregion
        
	}
}
