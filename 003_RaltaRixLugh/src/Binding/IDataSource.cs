/*
 * Anything that exposes a root DataHook from which child hooks are reached.
 */
namespace RaltaRix.Lugh.Binding {
	public interface IDataSource {
		DataHook root { get; }
	}
}
