/*
 * Read-only access to both the skeleton data asset and the live skeleton.
 */
namespace Spine.Unity {
	/// <summary>
	/// Basic interface for Spine.Unity.SkeletonRenderer-derived components and any potential subclasses or proxies.</summary>
	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}
}
