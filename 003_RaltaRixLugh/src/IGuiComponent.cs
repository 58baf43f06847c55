/*
 * Component with an Init step to be called for setup.
 */
namespace RaltaRix.Lugh {
	public interface IGuiComponent {
		void Init();
	}
}
