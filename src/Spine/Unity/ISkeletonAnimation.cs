/*
 * Exposes the skeleton, a LateUpdate entry point, and three bone update events: local, world and
 * complete.
 */
namespace Spine.Unity {
	/// <summary>
	/// Interface for Spine.Unity.SkeletonAnimation and derived components.</summary>
	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;

		void LateUpdate ();

		Skeleton Skeleton { get; }
	}
}
