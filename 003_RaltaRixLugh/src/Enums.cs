/*
 * Enumerations for input, navigation, layout and item sourcing; ButtonEventFlags and Callbacks are
 * bit flags meant to be combined.
 */
using System;

namespace RaltaRix.Lugh {
	[Flags]
	public enum ButtonEventFlags {
		NONE = 0,
		PRESS = 1,
		RELEASE = 2,
		HELD = 4,
	}

	[Flags]
	public enum Callbacks {
		NONE = 0,
		/// <summary>
		/// -1 has every bit set, so ALL covers both named callbacks.
		/// </summary>
		ALL = -1,
		CONSTRAINTS = 1,
		PROCESSORS = 2,
	}

	public enum ControlType {
		POINTER = 0,
		MOTION = 1,
	}

	public enum DataType {
		LITERAL = 0,
		ARRAY = 1,
		DICTIONARY = 2,
	}

	public enum LughItemSource {
		OBJECTS = 0,
		PROVIDER = 1,
	}

	public enum LughItemSpread {
		VERTICAL = 0,
		HORIZONTAL = 1,
		MIN = 2,
		MAX = 3,
		AVERAGE = 4,
	}

	public enum LughNavDirection {
		LEFT = 0,
		UP = 1,
		RIGHT = 2,
		DOWN = 3,
		NONE = 4,
	}

	public enum LughNavMode {
		NONE = 0,
		HORIZONTAL = 1,
		VERTICAL = 2,
		ALL = 3,
		EXPLICIT = 4,
	}

	public enum NavAxis {
		HORIZONTAL = 0,
		VERTICAL = 1,
	}
}
