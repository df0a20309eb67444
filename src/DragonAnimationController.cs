/*
 * Plays a dragon's legacy Animation clips, using the entity state number directly as an index into
 * animationClips, and shows the fire particles only in state 2.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

public class DragonAnimationController : GeneratedAnimationController
{
    public string[] animationClips;
    public GameObject fireParticles;
    private Animation _animation;

    public override void Awake()
    {
        base.Awake();
        _animation = GetComponent<Animation>();
    }

    public override void SetState(int state, float speed, int specialId = -1, int stance = 0, AnimStateBoosts animStateBoost = AnimStateBoosts.None)
    {
        if (_animation == null) return;
        // Only states 0 to 4 map to clips; larger ones are logged and skipped, leaving particles
        // and animation unchanged.
        if (state > 4)
        {
            Debug.LogWarning("DragonController SetState(" + (EntityState)(byte)state + ") ignored.");
            return;
        }

        if (fireParticles)
        {
            if (state == 2)
            {
                if (!fireParticles.activeSelf)
                    fireParticles.SetActive(true);
            }
            else if (fireParticles.activeSelf)
            {
                fireParticles.SetActive(false);
            }
        }
        // State 3 plays at twice the requested speed; e.g. a speed of 1.5 sets the clip speed to
        // 3.
        if (state == 3) {
            _animation[animationClips[state]].speed = speed * 2;
        } else {
            _animation[animationClips[state]].speed = speed;
        }
        
        _animation.CrossFade(animationClips[state], 0.2f);
    }
}
