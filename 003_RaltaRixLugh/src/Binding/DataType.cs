namespace RaltaRix.Lugh.Binding {
	/// <summary>
	/// These values are the ones solvers report; RaltaRix.Lugh has its own DataType enum.
	/// </summary>
	public enum DataType {
		DICT = 0,
		LIST = 1,
		INT = 2,
		STRING = 3,
		FLOAT = 4,
		BOOL = 5,
		OBJECT = 6,
	}
}
