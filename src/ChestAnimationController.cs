/*
 * Plays a chest's legacy Animation clips by entity state: Inactive cross-fades to the first named
 * clip and Dead to the second, each over 0.2 seconds, while every other state leaves the current
 * clip playing.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

public class ChestAnimationController : GeneratedAnimationController
{
    public string[] animationClips;
    private Animation _animation;

    public override void Awake()
    {
        base.Awake();
        _animation = GetComponent<Animation>();
    }

    public override void SetState(int state, float speed, int specialId = -1, int stance = 0, AnimStateBoosts animStateBoost = AnimStateBoosts.None)
    {
        // Without an Animation component on this object SetState does nothing.
        if (_animation == null) return;
        switch (state)
        {
            case (int)EntityState.Inactive:
                _animation.CrossFade(animationClips[0], 0.2f);
                break;
            case (int)EntityState.Dead:
                _animation.CrossFade(animationClips[1], 0.2f);
                break;
        }
    }    
}
