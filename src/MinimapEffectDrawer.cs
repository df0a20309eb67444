/*
 * Keeps minimap marker effects attached to world targets. CreateMinimapEffect spawns a prefab
 * under this object at the minimap plane height. At most every 0.1 seconds, Update moves each
 * marker over its target, shows or hides it according to its optional check, and destroys it once
 * its lifetime ends. Heights come from MinimapScreener's plane and pawn offset, so that screener
 * must exist whenever effects are created or updated.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Returns whether an effect may be shown; a null check means the effect is always shown.
/// </summary>
public delegate bool MinimapEffectActiveCheck();

public class MinimapEffectDrawer : MonoBehaviour
{
    public class MinimapEffect
    {
        public Transform effect;
        public GameObject effectGo;
        public Transform target;
        public MinimapEffectActiveCheck canBeActiveCheck;
        public float effectYOffset;
        public float timeToDestroy;
    }

    private List<MinimapEffect> effects;

    private float lastUpdate;
    //this transform
    [HideInInspector]
    public Transform trans;

    void Start()
    {
        trans = transform;
        effects = new List<MinimapEffect>();
    }

	void Update()
    {
        if (lastUpdate + 0.1f < Time.time)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                MinimapEffect effect = effects[i];
                // Removing at i and stepping back keeps the next effect from being skipped.
                if (effect.timeToDestroy < Time.time)
                {
                    Destroy(effect.effectGo);
                    effects.RemoveAt(i);
                    i--;
                }
                else
                {
                    bool canBeActive = effect.canBeActiveCheck != null ? effect.canBeActiveCheck() : true;

                    // SetActive is called only when the state changes.
                    if (canBeActive != effect.effectGo.activeSelf)
                    {
                        effect.effectGo.SetActive(canBeActive);
                    }

                    if (canBeActive)
                    {
                        // Keeps the target's x and z, and sets y to the plane height plus the pawn
                        // offset plus this effect's offset.
                        Vector3 targetPosition = effect.target.position;
                        targetPosition.y = MinimapScreener.instance.fullViewMapPlane.position.y
                                            + MinimapScreener.instance.pawnOffset + effect.effectYOffset;
                        effect.effect.position = targetPosition;
                    }
                }
            }

            lastUpdate = Time.time;
        }
	}

    /// <summary>
    /// Needs Start to have run, because the list is created there. The effect expires lifeTime
    /// seconds from now, but expiry is checked only at the 0.1-second ticks.
    /// </summary>
    public MinimapEffect CreateMinimapEffect(Transform effectPrefab, Transform target, float lifeTime, float yOffset = 1f, MinimapEffectActiveCheck canBeActiveFun = null)
    {
        MinimapEffect effect = new MinimapEffect();
        Vector3 targetPosition = target.position;
        targetPosition.y = MinimapScreener.instance.fullViewMapPlane.position.y + MinimapScreener.instance.pawnOffset + yOffset;
        effect.effect = (Transform)Instantiate(effectPrefab, targetPosition, effectPrefab.rotation);
        effect.effect.parent = trans;
        effect.effectGo = effect.effect.gameObject;
        effect.target = target;
        effect.timeToDestroy = Time.time + lifeTime;
        effect.canBeActiveCheck = canBeActiveFun;
        effect.effectYOffset = yOffset;
        effects.Add(effect);
        return effect;
    }
}
