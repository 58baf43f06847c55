/*
 * Pairs a string key with the field it maps to.
 */
namespace RaltaRix.Lugh {
	public interface IFieldMapping {
		string key { get; }
		IField field { get; }
	}
}
