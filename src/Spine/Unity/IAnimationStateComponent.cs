/*
 * Exposes a read-only AnimationState, so callers need not know the concrete component.
 */
using Spine;

namespace Spine.Unity {
	/// <summary>
	/// Interface for a Component or GameObject that provides access to a Spine.AnimationState.</summary>
	public interface IAnimationStateComponent {
		AnimationState AnimationState { get; }
	}
}
