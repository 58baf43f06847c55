/*
 * Answers UI input queries by action name, either from Unity's Input class or from a Rewired
 * player. Action mappings let one action read further input names, and InputSourceUtility merges
 * those reads: buttons are OR-ed and the axis with the largest magnitude wins. The Unity-input
 * source can also treat an axis as a pair of virtual buttons through analog mappings. For those
 * axes it keeps each value from the previous LateUpdate, so Down and Up queries can compare the
 * old reading with the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Unity.Mathematics;

using UnityEngine;
using UnityEngine.EventSystems;

namespace RaltaRix.Lugh {
	/// <summary>
	/// Serializable IProxy specialisation over ILughInputSource.
	/// </summary>
	[Serializable] public class ILughInputSourceProxy : IProxy<ILughInputSource, ILughInputSourceProxy> {}

	/// <summary>
	/// Aliases an action to one further input name; several entries may share an action, and the
	/// scans read every one of them.
	/// </summary>
	[Serializable]
	public class ActionMapping {
		public string input;
		public string action;
	}

	[Serializable]
	public class AnalogInputMapping {
		/// <summary>
		/// FormerlySerializedAs lets data saved under the field name source load into input.
		/// </summary>
		[UnityEngine.Serialization.FormerlySerializedAs("source")] public string input;
		/// <summary>
		/// An axis counts as pressed only strictly beyond this magnitude: with 0.5, a value of 0.8
		/// presses positiveAction, -0.6 presses negativeAction, and 0.5 presses neither.
		/// </summary>
		public float threshold;
		public string negativeAction;
		public string positiveAction;
	}

	public static class InputSourceUtility {
		/// <summary>
		/// ORs the evaluator over every mapped input for the action, plus the action name itself
		/// when includeUnmapped is true. With the mapping {input Jump, action Submit}, asking for
		/// Submit reads both Submit and Jump. The &amp;&amp; leaves the bare name unread when
		/// includeUnmapped is false.
		/// </summary>
		public static bool ScanButtonInputs(string action, IEnumerable<ActionMapping> mappings, Func<string, bool> evaluator, bool includeUnmapped = true) {
			var result = includeUnmapped && evaluator(action);
			foreach (var entry in mappings) {
				if (entry.action == action) { result |= evaluator(entry.input); }
			}
			return result;
		}

		/// <summary>
		/// Always reads the action name itself, then every mapped input, and returns the reading
		/// with the largest magnitude with its sign kept. Readings of 0.2 and -0.7 give -0.7, and a
		/// tie keeps the earlier reading.
		/// </summary>
		public static float ScanAxisInputs(string action, IEnumerable<ActionMapping> mappings, Func<string, float> evaluator) {
			var best = evaluator(action);
			foreach (var entry in mappings) {
				if (entry.action == action) {
					var test = evaluator(entry.input); best = Mathf.Abs(test) > Mathf.Abs(best) ? test : best;
				}
			}
			return best;
		}
	}

	/// <summary>
	/// Represents one source of user input.
	/// This component maps between the control names used by UIToolkit and adjoining Unity input systems to those of ILugh and its derivatives.
	/// </summary>
	public class LughLegacyInputSource : MonoBehaviour, ILughInputSource {
		/// <summary>
		/// The axis scan reads every entry for an action, but Remap takes only the first.
		/// </summary>
		public List<ActionMapping>      actionMappings;
		public List<AnalogInputMapping> analogButtons;

		private void LateUpdate() {
			// Stores this frame's raw axis values after all reads, so next frame's reads compare
			// against them for edges.
			this.analogButtons.ForEach(a => { this.analogBtnHistory.ForceSet(a.input, this.GetGamepadAxisRaw(a.input)); });
		}

		public virtual string            compositionString    => Input.compositionString;
		public virtual IMECompositionMode imeCompositionMode   { get => Input.imeCompositionMode; set => Input.imeCompositionMode = value; }
		public virtual Vector2            compositionCursorPos { get => Input.compositionCursorPos; set => Input.compositionCursorPos = value; }
		public virtual bool               mousePresent         => Input.mousePresent;
		public virtual Vector2            mousePosition        => Input.mousePosition;
		public virtual Vector2            mouseScrollDelta     => Input.mouseScrollDelta;
		/// <summary>
		/// Returns true with no device check.
		/// </summary>
		public             bool           gamepadPresent       => true;

		public float GetGamepadAxisRaw(string axisName) {
			return InputSourceUtility.ScanAxisInputs(axisName, actionMappings, (i) => Input.GetAxisRaw(i));
		}

		/// <summary>
		/// Remap turns the action into its first mapped input name, and that name selects an analog
		/// mapping if one names it as a virtual button. Otherwise only mapped digital inputs are
		/// read, not the bare action.
		/// </summary>
		public bool GetGamepadButtonDown(string action) {
			var state = this.GetGamepadAnalogButtonState(this.Remap(action));
			if (!state.valid) { return InputSourceUtility.ScanButtonInputs(action, actionMappings, (i) => Input.GetButtonDown(i), false); }
			// A press edge: not beyond the threshold at the previous LateUpdate, beyond it now.
			return !state.oldValue && state.newValue;
		}

		public bool GetGamepadButtonUp(string action) {
			var state = this.GetGamepadAnalogButtonState(this.Remap(action));
			if (!state.valid) { return InputSourceUtility.ScanButtonInputs(action, actionMappings, (i) => Input.GetButtonUp(i), false); }
			return state.oldValue && !state.newValue;
		}

		public bool GetGamepadButton(string action) {
			var state = this.GetGamepadAnalogButtonState(this.Remap(action));
			if (!state.valid) { return InputSourceUtility.ScanButtonInputs(action, actionMappings, (i) => Input.GetButton(i), false); }
			return state.newValue;
		}

		/// <summary>
		/// Returns valid false when no analog mapping names the action, which tells callers to fall
		/// back to digital buttons.
		/// </summary>
		private (bool valid, bool oldValue, bool newValue) GetGamepadAnalogButtonState(string action) {
			var mapping = this.analogButtons.FirstOrDefault(m => m.negativeAction == action || m.positiveAction == action);
			if (mapping == null) { return (false, false, false); }

			// The axis is read through GetGamepadAxisRaw, so action mappings also apply to the
			// analog input name.
			var value = this.GetGamepadAxisRaw(mapping.input);
			var prev  = this.analogBtnHistory.ForceGet(mapping.input, value);
			if (mapping.positiveAction == action) { return (true, prev > mapping.threshold, value > mapping.threshold); }
			// Negative actions mirror the test and count as pressed when the value is below minus
			// the threshold.
			return (true, prev < -mapping.threshold, value < -mapping.threshold);
		}

		/// <summary>
		/// Only the first mapping for an action is used; with no mapping, the action name passes
		/// through unchanged.
		/// </summary>
		private string Remap(string action) {
			var mapping = this.actionMappings.FirstOrDefault(m => m.action == action);
			return mapping?.input ?? action;
		}

		private readonly Dictionary<string, float> analogBtnHistory = new();
	}

	/// <summary>
	/// Represents one source of user input.
	/// This component maps between the control names used by UIToolkit and adjoining Unity input systems to those of ILugh and its derivatives.
	/// </summary>
	public class LughRewiredInputSource : MonoBehaviour, ILughInputSource {
		/// <summary>
		/// Index into Rewired's player list; every query returns 0 or false while it is not below
		/// the player count.
		/// </summary>
		public int playerId;
		[Space]
		public List<ActionMapping> actionMappings;

		private Rewired.Player source => Rewired.ReInput.players.Players[this.playerId];

		public virtual string            compositionString    => Input.compositionString;
		public virtual IMECompositionMode imeCompositionMode   { get => Input.imeCompositionMode; set => Input.imeCompositionMode = value; }
		public virtual Vector2            compositionCursorPos { get => Input.compositionCursorPos; set => Input.compositionCursorPos = value; }
		public virtual bool               mousePresent         => Input.mousePresent;
		public virtual Vector2            mousePosition        => Input.mousePosition;
		public virtual Vector2            mouseScrollDelta     => Input.mouseScrollDelta;
		public             bool           gamepadPresent       => true;

		public float GetGamepadAxisRaw(string axisName) {
			if (Rewired.ReInput.players.playerCount <= this.playerId) { return 0; }
			return InputSourceUtility.ScanAxisInputs(axisName, actionMappings, (i) => this.source.GetAxis(i));
		}

		public bool GetGamepadButtonDown(string action) {
			if (Rewired.ReInput.players.playerCount <= this.playerId) { return false; }
			// Unlike the Unity-input source, this reads the bare action name as well as the mapped
			// inputs, and it asks Rewired for Down and Up directly, with no history kept.
			return InputSourceUtility.ScanButtonInputs(action, actionMappings, (i) => this.source.GetButtonDown(i));
		}

		public bool GetGamepadButtonUp(string action) {
			if (Rewired.ReInput.players.playerCount <= this.playerId) { return false; }
			return InputSourceUtility.ScanButtonInputs(action, actionMappings, (i) => this.source.GetButtonUp(i));
		}

		public bool GetGamepadButton(string action) {
			if (Rewired.ReInput.players.playerCount <= this.playerId) { return false; }
			return InputSourceUtility.ScanButtonInputs(action, actionMappings, (i) => this.source.GetButton(i));
		}

		private string Remap(string action) {
			var mapping = this.actionMappings.FirstOrDefault(m => m.action == action);
			return mapping?.input ?? action;
		}
	}
}
