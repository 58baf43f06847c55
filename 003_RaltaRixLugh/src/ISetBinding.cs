/*
 * Index-based bindings to widgets: items are read and written by index, optionally by key, and
 * Setup prepares a widget.
 */
using UnityEngine;

namespace RaltaRix.Lugh {
	public interface ISetBinding {
		int count { get; }
		T Get<T>(int index, string key = null);
		void Set<T>(T value, int index, string key = null);
		void Setup(int index, GameObject widget);
	}

	public interface ISetBinding<T> {
		int count { get; }
		T Get(int index);
		void Set(int index, T value);
		void Setup(int index, GameObject widget);
	}
}
