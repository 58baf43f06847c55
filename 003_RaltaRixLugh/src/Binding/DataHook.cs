/*
 * Addresses one value inside nested data by chaining each hook to its parent. The indexers ask the
 * current solver to Find a child by key or index. They wrap the answer in a new hook that holds
 * the solver and flags Find returned, or they return INVALID. Resolve walks upward: a root asks
 * its own solver to Solve with no parent object, and every other hook resolves its parent first
 * and hands that object to the parent's solver. Set(DataHook) copies a value between hooks,
 * converting between int and float.
 */
using System;
using System.Collections.Generic;

namespace RaltaRix.Lugh.Binding {
	/// <summary>
	/// A hook is like a cursor: it points to a specific value and allows reading and writing
	/// from and to the hook.
	/// </summary>
	public class DataHook {
		/// <summary>
		/// Sentinel for failed lookups: it has no solver, so Keys yields nothing and Count gives 0,
		/// and its flags hold ROOT without VALID.
		/// </summary>
		public static readonly DataHook INVALID = new DataHook();
		public const HookFlags FLAGS_INVALID = 0;
		/// <summary>
		/// Presets: read-only is 5, read-write 13, write-only 9; FLAGS_INVALID has no bits set.
		/// </summary>
		public const HookFlags FLAGS_DEFAULT_RO = HookFlags.VALID | HookFlags.READABLE;
		public const HookFlags FLAGS_DEFAULT_RW = HookFlags.VALID | HookFlags.READABLE | HookFlags.WRITEABLE;
		public const HookFlags FLAGS_DEFAULT_WO = HookFlags.VALID | HookFlags.WRITEABLE;

		public readonly HookFlags flags;

		// parent hook
		public DataHook parent;
		// resolver of this hook
		public readonly IDataSolver solver;
        // key corresponding to the resolution of this hook, obtained from the parent hook
        public readonly string key;
        // index corresponding to the resolution of this hook, obtained from the parent hook
        public readonly int idx;
        public readonly string path;

        /// <summary>
        /// Asked of the solver on every read and never cached.
        /// </summary>
        public DataType type => solver.GetDataType(this);
        public bool isValid => flags.IsSet(HookFlags.VALID);
        public bool isRoot => flags.IsSet(HookFlags.ROOT);
        public bool isReadable => flags.IsSet(HookFlags.READABLE);
        public bool isWriteable => flags.IsSet(HookFlags.WRITEABLE);

		// constructor for root hook
        public static DataHook Build(IDataSolver solver, bool isReadable, bool isWriteable, string path) {
	        HookFlags flags = GetFlags(true, isReadable, isWriteable);
	        return new DataHook(parent: INVALID, solver: solver, flags: flags, key: path);
        }

        // constructor for intermediate and leaf hooks
        public static DataHook Build(DataHook parent, IDataSolver solver, bool isReadable, bool isWriteable, string path) {
	        HookFlags flags = GetFlags(false, isReadable, isWriteable);
	        return new DataHook(parent: parent ?? INVALID, solver: solver, flags: flags, key: path);
        }

        private static HookFlags GetFlags(bool isRoot, bool isReadable, bool isWriteable) {
	        // VALID is set in every case; for example, a writeable non-root hook gives
	        // VALID|WRITEABLE = 9.
	        return (isRoot ? HookFlags.ROOT : 0)
	               | (isReadable ? HookFlags.READABLE : 0)
	               | (isWriteable ? HookFlags.WRITEABLE : 0)
	               | HookFlags.VALID;
        }

        // INVALID constructor
        private DataHook(string path = null) {
	        parent = INVALID;
	        solver = null;
	        flags = HookFlags.ROOT;
	        key = null;
	        idx = -1;
        }

        // main constructor
        private DataHook(DataHook parent, IDataSolver solver, HookFlags flags = HookFlags.VALID | HookFlags.READABLE, string key = null, int idx = -1, string path = null) {
	        this.parent = parent;
	        this.solver = solver;
	        this.flags = flags;
	        this.key = key;
	        this.idx = idx;
        }

        public IEnumerable<string> Keys() => solver?.Keys(this) ?? Array.Empty<string>();
        public int Count() => solver?.Count(this) ?? 0;

        /// <summary>
        /// A child may get a different solver than its parent; for example, a FlatDataSource root
        /// hands its children to ReflectionSolver. The child's idx stays -1.
        /// </summary>
        public DataHook this[string key] => solver != null && solver.Find(this, key, out var foundSolver, out var flags) ? new DataHook(
	        parent: this,
	        solver: foundSolver,
	        flags: flags,
	        key: key
	        ) : INVALID;

        /// <summary>
        /// Index children keep key null, which sends ReflectionSolver.Get and Set down their list
        /// branch.
        /// </summary>
        public DataHook this[int idx] => solver != null && solver.Find(this, idx, out var foundSolver, out var flags) ? new DataHook(
	        parent: this,
	        solver: foundSolver,
	        flags: flags,
	        idx: idx
	        ) : INVALID;

		/// <summary>
		/// Nothing is cached, so each call re-resolves the whole chain up to the root.
		/// </summary>
		public object Resolve() => isRoot 
			? solver.Solve(parent: null, this) 
			: parent.solver.Solve(parent.Resolve(), this);

        public T Get<T>() => solver.Get<T>(this);
        public void Set<T>(T value) => solver.Set(this, value);

        public void Set(DataHook source) {
	        var targetType = type;
	        var sourceType = source.type;
	        
	        // Matching DICT or LIST types hit no case, so nothing is copied and nothing is thrown.
	        if (sourceType == targetType)
			        // ReSharper disable once SwitchStatementMissingSomeCases
			        switch (sourceType) {
				        case DataType.INT:    Set(source.Get<int>());    break;
				        case DataType.FLOAT:  Set(source.Get<float>());  break;
				        case DataType.BOOL:   Set(source.Get<bool>());   break;
				        case DataType.STRING: Set(source.Get<string>()); break;
				        case DataType.OBJECT: Set(source.Get<object>()); break;
			        }
	        else if (sourceType == DataType.INT && targetType == DataType.FLOAT) {
		        Set((float) source.Get<int>());
	        }
	        else if (sourceType == DataType.FLOAT && targetType == DataType.INT) {
		        // The cast truncates toward zero; for example, 2.7f becomes 2 and -2.7f becomes
		        // -2.
		        Set((int) source.Get<float>());
	        } else
		        throw new IncompatibleDataHookException($"Cannot assign hook {source}[{sourceType}] to hook {this}[{targetType}]");
        }
    }
}
