using UnityEngine;

namespace Assets._Animations.CustomAnimationControllers
{
    /// <summary>
    /// An animation controller whose Animator and current state the shared Defaults writers read.
    /// </summary>
    public interface IAnimDefaultable
    {
        Animator animator { get; }
        CustomAnimControllerBase.AnimState animState { get; }
    }
}
