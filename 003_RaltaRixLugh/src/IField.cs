/*
 * A field on a GameObject that can be bound to a DataPoint; Set reports success.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface IField {
		GameObject gameObject { get; }
		bool Set(DataPoint point);
	}
}
