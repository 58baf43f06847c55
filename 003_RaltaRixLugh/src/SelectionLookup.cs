/*
 * Exposes as its root the one item of the items binding that the selection names, by string key
 * for a dictionary or by integer index for an array.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public class SelectionLookup : MonoBehaviour, IDataSource {
		//
		// DEFS

		public DataBinding items;
		public DataBinding selection;

		public DataPoint root => this.GetSelection();

		//
		// METHODS

		private DataPoint GetSelection() {
			if (!this.items.isSet || !this.selection.isSet) { return DataPoint.INVALID; }
			if (this.items.point.isDictionary) {
				var key = this.selection.Get<string>();
				return this.items[key];
			}
			if (this.items.point.isArray) {
				var idx = this.selection.Get<int>();
				// An index of -1 means nothing is selected, so no lookup is made.
				return idx == -1 ? DataPoint.INVALID : this.items[idx];
			}
			return DataPoint.INVALID;
		}
	}
}
