/*
 * Contract an input backend meets for the UI: IME text composition, mouse presence, position and
 * scroll, and gamepad axes and buttons queried by action name.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface ILughInputSource {
		string compositionString { get; }
		IMECompositionMode imeCompositionMode { get; }
		Vector2 compositionCursorPos { get; }
		bool mousePresent { get; }
		Vector2 mousePosition { get; }
		Vector2 mouseScrollDelta { get; }
		bool gamepadPresent { get; }
		float GetGamepadAxisRaw(string axisName);
		bool GetGamepadButtonDown(string action);
		bool GetGamepadButtonUp(string action);
		bool GetGamepadButton(string action);
	}
}
