/*
 * Untyped access to a control's current value as a plain object.
 */
namespace RaltaRix.Lugh {
	public interface IControl {
		object value { get; }
	}
}
