/*
 * Describes a selectable UI element: its game object, a rect transform taken from that object,
 * navigation settings, a selection lock and two tag name constants.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface ILughSelectable {
		public              RectTransform  rectTransform => gameObject.transform.rectTransform();
		public              GameObject     gameObject    { get; }
		public              LughNavSettings navigation    { get; }
		public              MultiLock      selectionLock { get; }
		public const string SELECTABLE = "selectable";
		public const string SELECTED   = "selected";
    }
}
