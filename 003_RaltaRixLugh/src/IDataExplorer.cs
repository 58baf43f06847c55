/*
 * Navigates and edits data addressed by an opaque pointer object: it lists keys or indices, makes
 * child DataPoints under a parent, reads, writes and classifies values, and views them as lists,
 * dictionaries or end points.
 */
using System.Collections.Generic;

namespace RaltaRix.Lugh {
	public interface IDataExplorer {
		IEnumerable<int> Indices(object pointer);
		IEnumerable<string> Keys(object pointer);
		int Count(object pointer);
		DataPoint Idx(object pointer, int index, DataPoint parent);
		DataPoint Key(object pointer, string key, DataPoint parent);
		object Get(object pointer);
		T Get<T>(object pointer);
		bool Set(object pointer, DataPoint point);
		bool Set<T>(object pointer, T value);
		DataType DataType(object pointer);
		IList<T> AsList<T>(object pointer);
		IDictionary<string, T> AsDict<T>(object pointer);
		EndPoint AsEndPoint(DataPoint source, object pointer);
	}
}
