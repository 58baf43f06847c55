/*
 * Handles one struct event type, reporting whether it was handled, with an enabled switch.
 */
namespace RaltaRix.Lugh {
	public interface ILughEventHandler<in T> where T : struct {
		bool enabled { get; }
		bool Handle(T eventData);
	}
}
