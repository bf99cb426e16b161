// Stands in for the Spine runtime (Spine, Spine.Unity): the types the fragments in src/Spine name and the SkeletonGraphic field type; no behaviour.
using UnityEngine.UI;

namespace Spine
{
    public class AtlasPage { }
    public class Skeleton { }
    public class AnimationState { }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.ScriptableObject { }
    public class MeshGenerator { }
    public class SkeletonGraphic : MaskableGraphic { }
}
