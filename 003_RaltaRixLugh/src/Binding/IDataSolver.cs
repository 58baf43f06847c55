using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace RaltaRix.Lugh.Binding {
	public interface IDataSolver {
        /// <summary>
        /// The parent argument carries the already resolved value of the hook's parent; it is null
        /// for a root.
        /// </summary>
        object Solve(object parent, DataHook dataHook);
        /// <summary>
        /// Returns true when a child exists. The solver and flags it gives back are used to build
        /// the child hook.
        /// </summary>
        bool Find(DataHook hook, string key, [MaybeNullWhen(false)] out IDataSolver solver, out HookFlags flags);
        bool Find(DataHook hook, int idx, [MaybeNullWhen(false)] out IDataSolver solver, out HookFlags flags);
        DataType GetDataType(DataHook dataHook);
        IEnumerable<string> Keys(DataHook dataHook);
        int Count(DataHook dataHook);
        T Get<T>(DataHook dataHook);

        /// <summary>
        /// Attempts to set the given value on the hook of this hook's parent, return false
        /// in the case when no value assignment took place.
        /// </summary>
        bool Set<T>(DataHook dataHook, T value);
	}
}
