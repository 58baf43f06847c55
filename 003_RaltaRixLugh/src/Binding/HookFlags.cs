/*
 * Bit flags for hook state, combined with | in DataHook.GetFlags.
 */
using System;

namespace RaltaRix.Lugh.Binding {
	[Flags]
	public enum HookFlags {
		VALID = 1,
		ROOT = 2,
		READABLE = 4,
		WRITEABLE = 8,
	}
}
