/*
 * Contract for an indexed set of values, each changed by Apply or Force, with payload callbacks
 * and selection queries.
 */
using System;
using System.Collections.Generic;

namespace RaltaRix.Lugh {
	public interface IControlSet<T> {
		int count { get; }
		T this[int index] { get; }
		void Apply(int index, T value);
		void Force(int index, T value);
		Action<IndexPayload<T>> onApply { get; set; }
		Action<IndexPayload<T>> onForce { get; set; }
		int Selection();
		void Selection(IList<int> results);
	}
}
