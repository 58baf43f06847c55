/*
 * Scroll position, step count and viewport ratio, with scroll and refresh events.
 */
using UnityEngine.Events;

namespace RaltaRix.Lugh {
	public interface IScroller {
		float at { get; set; }
		int steps { get; }
		float viewportRatio { get; }
		ScrollEvent onScroll { get; }
		UnityEvent onRefresh { get; }
		float scrollSpeed { get; }
	}
}
