/*
 * Plain payload structs passed through the event system. Broadcasts carry the system and module or
 * scheme that raised them. Per-object events carry an on/off state plus an action name, count,
 * pointer position or scroll delta as needed. Drag events come in a source half, which reports
 * validity, and a target half, which names the dragged source object.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public struct LughActionBroadcast {
		public ILughEventSystem system;
		public ILughInputModule module;
		public string action;
	}

	public struct LughActiveEvent {
		public bool state;
		public string action;
		public int count;
		public Vector2 position;
	}

	/// <summary>
	/// Sent when the set of active UI flags changed; receivers read LughSystem.activeFlags again.
	/// </summary>
	public struct LughFlagChangeBroadcast {
	}

	public struct LughContextBroadcast {
		public ILughEventSystem system;
		public IAssetSelection scheme;
	}

	public struct LughDragSrcEvent {
		public bool state;
		public string action;
		public Vector2 position;
		public bool valid;
	}

	public struct LughDragTgtEvent {
		public bool state;
		public string action;
		public Vector2 position;
		public GameObject source;
	}

	public struct LughHighlightEvent {
		public bool state;
	}

	public struct LughNavEvent {
		public ILughEventSystem system;
		public ILughInputModule source;
		public LughNavDirection dir;
	}

	public struct LughScrollEvent {
		public Vector2 delta;
	}

	public struct LughSelectionBroadcast {
		public ILughEventSystem system;
	}

	public struct LughSelectionEvent {
		public bool state;
	}

	public struct LughTriggerEvent {
		public string action;
		public int count;
	}
}
