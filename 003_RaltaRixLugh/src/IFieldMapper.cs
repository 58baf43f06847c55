/*
 * Maps string keys to fields on one GameObject, reading and writing values by key, and holds the
 * DataPoint the whole set is bound to.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface IFieldMapper {
		GameObject gameObject { get; }
		IReadOnlyList<string> Keys();
		void Set(DataPoint binding, string key);
		T Get<T>(string key = null);
		void Set<T>(T value, string key);
		IField Field(string key);
		IDisplay<T> Display<T>(string key);
		IControl<T> Control<T>(string key);
		bool SetBinding(DataPoint point);
		DataPoint GetBinding();
	}
}
