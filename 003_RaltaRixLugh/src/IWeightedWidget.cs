/*
 * Widget that accepts a layout weight through a write-only property.
 */
namespace RaltaRix.Lugh {
	public interface IWeightedWidget {
		float weight { set; }
	}
}
