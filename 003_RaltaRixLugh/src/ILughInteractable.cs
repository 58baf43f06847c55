/*
 * Interactable UI object whose boolean states are set and read by name; the constants give the
 * standard state names.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface ILughInteractable {
		public const string INTERACTABLE = "interactable";
		public const string HIGHLIGHTED = "highlighted";
		public const string ACTIVATED = "activated";
		public const string TOGGLED = "toggled";

		GameObject gameObject { get; }
		bool enabled { get; set; }
		MultiLock interactionLock { get; }
		void SetState(string state, bool value);
		bool GetState(string state);
	}
}
