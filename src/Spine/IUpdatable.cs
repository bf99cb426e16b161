/*
 * Minimal contract for an object that has a parameterless Update.
 */
namespace Spine {
	public interface IUpdatable {
		void Update ();
	}
}
