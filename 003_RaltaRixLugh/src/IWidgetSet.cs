/*
 * Indexed set of widgets backed by DataPoints: Request supplies the RectTransform for an index,
 * Release returns it, with callbacks for each.
 */
using System;
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface IWidgetSet {
		int count { get; }
		DataPoint this[int index] { get; }
		Action<int, RectTransform> onRequest { get; set; }
		Action<int, RectTransform> onRelease { get; set; }
		Action onRefresh { get; set; }
		RectTransform Request(int index, Transform parent = null, bool preview = false);
		void Release(int index);
		Vector2 Size(int index);
	}
}
