/*
 * Decides whether a selectable falls within a UI scope, with an enabled switch.
 */
namespace RaltaRix.Lugh {
	public interface IUiScope {
		bool enabled { get; }
		bool IsInScope(ILughSelectable selectable);
	}
}
