/*
 * Callback that receives the skeleton animation whose bones are being updated.
 */
namespace Spine.Unity {
	public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);
}
