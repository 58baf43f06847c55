/*
 * Widget that reports the size it would need for a given DataPoint.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface IDynamicSizeWidget {
		Vector2 PrecomputeSize(DataPoint point);
	}
}
