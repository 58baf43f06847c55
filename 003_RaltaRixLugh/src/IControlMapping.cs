/*
 * Mapping that copies a field's value into a DataPoint; the generic form adds display.
 */
namespace RaltaRix.Lugh {
	public interface IControlMapping {
		void FieldToData(DataPoint data);
	}

	public interface IControlMapping<T> : IControlMapping, IDisplayMapping<T> {
		IControl<T> control { get; }
	}
}
