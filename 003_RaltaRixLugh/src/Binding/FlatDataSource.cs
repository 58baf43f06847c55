using System;
using System.Collections.Generic;
using RaltaRix;
using UnityEngine;

namespace RaltaRix.Lugh.Binding {
	/// <summary>
	/// A flat data source is a special type of data source that has only a root object. Any requests on
	/// keys in this data source are redirected to the same object. This allows simple data providers
	/// to act as data sources directly.
	/// </summary>
	public abstract class FlatDataSource : ScriptableObject, IDataSource, IDataSolver {

		#region IDataSource
		/// <summary>
		/// A new read-only root named after the asset is built on every access.
		/// </summary>
		public DataHook root => DataHook.Build(this , true, false, name);
		#endregion
		
		#region IDataSolver

		public IEnumerable<string> Keys(DataHook dataHook) => throw new IllegalDataHookOperationException("Trying to enumerate keys of a flat data source");
		public int Count(DataHook dataHook) => throw new IllegalDataHookOperationException("Trying to access a flat data source by index");

		/// <summary>
		/// Children sit exactly one level below the root; GetAccessor maps the key to an object and
		/// an optional member name.
		/// </summary>
		public object Solve(object parent, DataHook dataHook) {
			if (!dataHook.parent.isRoot)
				throw new IllegalDataHookOperationException("Trying to solve a flat data source with a non-root parent");

			if (dataHook.key == null)
				throw new IllegalDataHookOperationException("Trying to access a flat data source by index");

			var accessor = GetAccessor(dataHook.key);

			if (accessor.accessor == null)
				return null; // invalid hook
			
			// A null memberName exposes the accessor object itself as the value.
			return accessor.memberName == null 
				? accessor.accessor // return the complete accessor 
				: accessor.accessor.GetValue<object>(accessor.memberName);
		}
		

		/// <summary>
		/// Only the root may be searched, and its children are resolved by ReflectionSolver as
		/// read-only hooks.
		/// </summary>
		public bool Find(DataHook hook, string key, out IDataSolver solver, out HookFlags flags) {
			if (hook.isValid && !hook.isRoot) 
				throw new IllegalDataHookOperationException("Trying to access a non-root hook as a flat data source");
			
			var valid = GetAccessor(key).accessor != null;
			solver = valid ? ReflectionSolver.I : null;
			flags = valid 
				? HookFlags.VALID | HookFlags.READABLE 
				: (HookFlags) 0;
			
			return valid;
		}

		public bool Find(DataHook hook, int idx, out IDataSolver solver, out HookFlags flags) =>
			throw new IllegalDataHookOperationException("Trying to access a flat data source by index");

		public DataType GetDataType(DataHook dataHook) {
			if (!dataHook.isRoot)
				throw new IllegalDataHookOperationException("Trying to access a non-root hook as a flat data source");

			// Reporting DICT lets callers treat the root as a keyed container.
			return DataType.DICT;
		}

		/// <summary>
		/// Child hooks hand their solver to ReflectionSolver, which reads and writes them through
		/// Solve and Set here.
		/// </summary>
		public T Get<T>(DataHook dataHook) {
			if (dataHook.isRoot)
				throw new IllegalDataHookOperationException("Trying to directly access the value of a flat data source");
			
			return (T) dataHook.Resolve();
		}

		public bool Set<T>(DataHook dataHook, T value) {

			if (!dataHook.parent.isRoot)
				throw new IllegalDataHookOperationException("Trying to solve a flat data source with a non-root parent");

			var accessor = GetAccessor(dataHook.key);
			if (accessor.accessor == null) 
				return false;
			
			var old = accessor.accessor.GetValue<T>(accessor.memberName);
			
			// An unchanged value skips the write and returns false.
			if (Equals(value, old))
				return false;
			
			accessor.accessor.SetValue(accessor.memberName, value);
			return true;
		}
		
		#endregion

		/// <summary>
		/// Return a null accessor to mark a key as unknown. A null memberName means the key maps to
		/// the whole accessor.
		/// </summary>
		protected abstract (object accessor, string memberName) GetAccessor(string key);
		
	}
}
