namespace RaltaRix.Lugh {
	/// <summary>
	/// Untyped view of a display, the counterpart of IControl; IDisplay&lt;T&gt; supplies the typed
	/// Set.
	/// </summary>
	public interface IDisplay {
	}
}
