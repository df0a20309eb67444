/*
 * An instant area skill: Activate finds every targetable non-building enemy within the explosion
 * range around the hero, damages it, stuns it for one second and plays a pull-trace effect on it.
 * Movers are also passed to skill 0, cast to ReflectionInIce, which creates a reflection at their
 * position; they are then slid toward the hero by 2 units plus any customized pull. PostInitialize
 * must run before Activate, because customDmg is zero until then and multiplies the damage.
 */
namespace ScriptableSkills {
  using System.Collections.Generic;
  using Assets._Controllable.BasicEntity;
  using Assets._Controllable._EntityPreferences;
  using Assets._Manager;
  using QTree;
  using UnityEngine;
  public class MirrorsEdge : ScriptableSkill {
    // Значения задаваемую через функции - пример: @D#0.5
    private string dmgStr;
    private EntityBoost stun;
    //кастомизированные значения
    private float customDmg;
    private float customRadius;
    private float customPull;
    /// <summary>
    /// Values index skillParent.FXEffects, so their order must match that list.
    /// </summary>
    private enum UsedFX {
      PullTrace,
    }

    public MirrorsEdge() : base() {
    }

    public override void Initialize(string[] commands, Skill skillParent) {
      base.Initialize(commands, skillParent);
      dmgStr = commands[0];
      stun = new EntityBoost(1, false, BoostType.Stunned, 1f, hero, skillParent);
    }

    public override void PostInitialize() {
      // Получение кастомизированных значений
      customDmg = CustomizationValue(0) + 1f;
      customRadius = CustomizationValue(1) + 0f;
      customPull = CustomizationValue(2) + 0f;
      skillParent.ExplosionRange += customRadius;
    }

    public override bool Activate() {
      float dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
      List<Entity> ents = QuadTreeFinder.FindCircle(hero.QuadTreePosition, skillParent.ExplosionRange);
      foreach (Entity ent in ents) {
        if (!ent.IsTargetable || ent.EntityTeam == hero.EntityTeam || ent.IsBuilding) continue;
        ent.Controller.HandleHit(dmg, hero, skillParent);
        ent.Controller.HandleEntityBoost(stun);
        if (ent.IsMover) {
          ((ReflectionInIce)hero.GetSkill(0).ScriptableSkill).CreateReflection(ent.Position, ent);
          ent.Controller.SlideToPosition(
            ent.Position + (hero.Position - ent.Position).normalized * (2 + customPull),
            0.1f
          );
        }
        EffectManager.CreateFxEffect(skillParent.FXEffects[(int) UsedFX.PullTrace], ent.Trans, ent.Position, Quaternion.identity);
      }
      return true;
    }
  }
}
