/*
 * Enums for mix direction (in or out) and mix pose (setup, current or layered).
 */
namespace Spine {
	public enum MixDirection {
		In, Out
	}

	public enum MixPose {
		Setup,
		Current,
		CurrentLayered
	}
}
