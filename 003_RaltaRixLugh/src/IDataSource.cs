/*
 * Exposes the root DataPoint, separate from the hook-based Binding IDataSource.
 */
namespace RaltaRix.Lugh {
	public interface IDataSource {
		DataPoint root { get; }
	}
}
