/*
 * Each Activate call looks at the hero's current attack target and, if it is a bleeding enemy,
 * grants an attack boost of 15% of the hero's damage lasting one attack interval plus 0.1 seconds,
 * and attaches a blood squirt effect to the target.
 */
namespace ScriptableSkills {
  using Assets._Controllable.BasicEntity;
  using Assets._Manager;
  using UnityEngine;
  using Assets._Controllable;
  using Assets._Controllable._EntityPreferences;

  public class SurgicalPrecisionPassive : ScriptableSkill {
    private string bloodSquirt = "BloodSquirt";

    public SurgicalPrecisionPassive() : base() {
    }

    public override void Initialize(string[] commands, Skill skillParent) {
      base.Initialize(commands, skillParent);
    }

    public override bool Activate() {
      IEntityControllable target = hero.AttackTarget;
      if (target != null && target.EntityTeam != hero.EntityTeam) {
        try {
          if (((IMoverControllable)target).IsBleeding) {
            // With damage 80 and attack interval 1.2, this gives +12 attack for 1.3 seconds, under
            // a fixed name and an id of NameHashCode + 10.
            EntityBoost dmgBoost = new EntityBoost(0.15f * hero.Damage, true, BoostType.Attack, hero.AttackInterval+0.1f, hero, skillParent, "Surgical Precision", skillParent.NameHashCode + 10, 1);
            hero.Controller.HandleEntityBoost(dmgBoost);
            // Показываем эффект хлещущей крови из цели
            Transform fx = EffectManager.CreateFxEffect(bloodSquirt);
            fx.parent = target.Trans;
            fx.position = target.ShootStartPosition;
          }
        } catch { } //something went wrong with fxeffects of blood
      }
      return true;
    }
  }
}
