using Assets._Controllable.BasicEntity;
using UnityEngine;

/// Animation event handler for Eithne main character
/// 
/// Animator must have a dynamic factor:
///  - float: Bow - while it is 0 or more the bow string follows the right index finger, otherwise it stays at rest
/// 
/// Bow weapon object must have bowString and bowStringRest children objects
public class EithneAnimationEvents : HeroAnimationEvents
{
    Animator anim;
    Transform grip;
    Transform bowString;
    Transform bowStringRest;

    GameObject[] weapons;
    GameObject weapon;

    float bowValue;

    /// <summary>
    /// A missing bone or bow child throws here. The error is logged and the component disabled, so
    /// Update never runs. Without a bow at all the component is disabled too.
    /// </summary>
    public override void Initialize(Entity entity) {
        base.Initialize(entity);

        try
        {
            anim = transform.GetComponent<Animator>();
            grip = transform.Find("Root/pelvis/torso/torso2/r_shoulder/r_bicep/r_forearm/r_hand/r_index1/r_index2").transform;
            // Only active objects tagged Weapon are found. The first one under this character is
            // taken as the bow.
            weapons = GameObject.FindGameObjectsWithTag("Weapon");
            foreach(GameObject weapon in weapons)
            {
                if (weapon.transform.IsChildOf(this.transform))
                {
                    bowString = weapon.transform.FindChild("bowString").transform;
                    bowStringRest = weapon.transform.FindChild("bowStringRest").transform;
                    break;
                }
            }
            if (bowString == null)
            {
                this.enabled = false;
            }
        } catch (System.Exception ex) {
            Debug.LogError(ex);
            this.enabled = false;
        }
    }

    void Update() {
        bowValue = anim.GetFloat("Bow");

        // While Bow is 0 or above, the string is moved to the right index finger every frame.
        // Negative values return it to rest.
        if (bowValue >= 0) {
            bowString.position = grip.position;
        } else {
            bowString.position = bowStringRest.position;
        }
    }

    /// <summary>
    /// Empty receivers let animation events with these names find a method.
    /// </summary>
    void EithneFootR() {

    }

    void EithneFootL() {

    }

    void EithenBowAction() {
    
    }
}
