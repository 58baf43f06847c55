/*
 * Orders DataPoints by Compare and keeps those Filter accepts, as its two flags report.
 */
namespace RaltaRix.Lugh {
	public interface IDataFilter {
		bool isSorted { get; }
		bool isFiltered { get; }
		int Compare(DataPoint a, DataPoint b);
		bool Filter(DataPoint x);
	}
}
