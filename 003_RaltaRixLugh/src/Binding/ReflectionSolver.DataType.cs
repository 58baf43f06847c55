using System.Collections;

namespace RaltaRix.Lugh.Binding {
	public partial class ReflectionSolver {
		/// <summary>
		/// Classifies the value the hook resolves to; anything that is not a container or a known
		/// literal is an OBJECT.
		/// </summary>
		public DataType GetDataType(DataHook dataHook) => dataHook.Resolve() switch {
			IDictionary => DataType.DICT,
			IList => DataType.LIST,
			int => DataType.INT,
			float => DataType.FLOAT,
			bool => DataType.BOOL,
			string => DataType.STRING,
			_ => DataType.OBJECT,
		};

		/// <summary>
		/// The number of entries of a list or dictionary; other values count 0.
		/// </summary>
		public int Count(DataHook dataHook) => dataHook.Resolve() is ICollection collection ? collection.Count : 0;
	}
}
