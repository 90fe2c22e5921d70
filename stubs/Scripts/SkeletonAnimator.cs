// Stand-in for Spine's runtime (spine-unity's SkeletonAnimator component and spine-csharp's Skeleton),
// which Unity would compile with the game's scripts. State only: it keeps the skeleton's tint colour
// the game sets and draws nothing.
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        public float r = 1, g = 1, b = 1, a = 1;
    }
}

public class SkeletonAnimator : MonoBehaviour
{
    public Spine.Skeleton skeleton;

    void Awake()
    {
        skeleton = new Spine.Skeleton();
    }
}
