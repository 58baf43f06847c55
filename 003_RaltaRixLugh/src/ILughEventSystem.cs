/*
 * Central input dispatcher: input modules report targeting, focus, activation, triggers, drags,
 * scrolls, navigation and selection to it, passing themselves as the source. It exposes the
 * current focus, target and selection objects, the actor tag and the active scheme, plus whether
 * the pointer needs a refresh. CANCEL_ACTION names the action string used for cancelling.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface ILughEventSystem {
		public const string CANCEL_ACTION = "Cancel";

		TagAsset actor { get; }
		bool isRunning { get; }
		GameObject focus { get; }
		GameObject target { get; }
		GameObject selection { get; }
		IAssetSelection activeScheme { get; }
		bool pointerRefreshRequired { get; }

		void Target(ILughInputModule module, GameObject target);
		void Focus(ILughInputModule module, GameObject target);
		bool Activate(ILughInputModule source, GameObject target, string action, int count, Vector2 position);
		void Deactivate(ILughInputModule module, GameObject target, string action, int count);
		bool Trigger(ILughInputModule module, GameObject target, string action, int count, Vector2 position);
		void Drag(ILughInputModule source, GameObject subject, GameObject target, string action, Vector2 position);
		void Scroll(ILughInputModule module, GameObject target, Vector2 delta);
		bool Navigate(ILughInputModule module, LughNavDirection navDir);
		void Select(ILughInputModule module, GameObject target, bool checkChildren = false);
		void SignalDisabled(GameObject target);
		void SignalFocusRefresh();
	}
}
