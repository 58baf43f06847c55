using Unity.Mathematics;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RaltaRix.Lugh {
	/// <summary>
	/// Binds the widget to the data while enabled and frees the widget's bindings on disable.
	/// </summary>
	public class WidgetBinder : MonoBehaviour {
		public RectTransform widget;
		public DataBinding binding;

		private DataPoint dataPoint;

		private void OnEnable() {
			// The point is cached so OnDisable frees the one that was bound even if the binding
			// changed meanwhile.
			this.dataPoint = this.binding.point;
			if (this.widget != null) { DataBinder.I.Bind(this.widget, this.dataPoint); }
		}

		private void OnDisable() {
			DataBinder.I.Free(this.widget);
		}
	}
}
