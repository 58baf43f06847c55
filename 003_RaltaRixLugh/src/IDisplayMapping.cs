/*
 * Mapping that pushes a DataPoint's data into a field; the generic form names its display.
 */
namespace RaltaRix.Lugh {
	public interface IDisplayMapping : IFieldMapping {
		void DataToField(DataPoint data);
	}

	public interface IDisplayMapping<in T> : IDisplayMapping {
		IDisplay<T> display { get; }
	}
}
