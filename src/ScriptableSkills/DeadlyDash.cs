/*
 * A dash-and-combo skill plus a passive attack boost. Activate slides the hero to the target's
 * edge and schedules BeginCombo for when the slide ends; BeginCombo stuns a non-building target
 * for 2 seconds and starts HitTarget, which reschedules itself every 0.5 seconds for four strikes
 * in all. The combo stops early if the hero is stunned, silenced or no longer attacking that
 * target. Separately, OnAutoAttack, subscribed in Initialize, grants a short attack boost on every
 * fifth auto attack.
 */
namespace ScriptableSkills {
  using Assets._Controllable.BasicEntity;
  using Assets._Controllable._EntityPreferences;
  using Assets._Manager;
  using UnityEngine;

  public class DeadlyDash : ScriptableSkill {
    private int ultiCounter;
    // Значения задаваемую через функции - пример: @D#0.5
    private string dmgStr;
    private string dmgBoostStr;
    private float dmg;
    private IEntityControllable target;
    private int attackCounter;

    string stabFX = "Stab";
    string powerStabFX = "Power_Stab";

    public DeadlyDash() : base() {
    }

    //Начального значения скилла!
    public override void Initialize(string[] commands, Skill skillParent) {
      base.Initialize(commands, skillParent);
      dmgStr = commands[0];
      dmgBoostStr = commands[1];
      ((Hero)hero.LocalEntity).OnAutoAttackRelease += OnAutoAttack;
    }

    public void OnAutoAttack(IAttackerControllable attacker, IEntityControllable target) {
      attackCounter++;
      // The counter cycles 1, 2, 3, 4, 0, so the boost fires on attacks 5, 10, 15 and so on.
      attackCounter = attackCounter % 5;
      if (attackCounter == 0) {
        float dmgBoost = CalcStr(dmgBoostStr);
        EntityBoost dmgBoosting = new EntityBoost(dmgBoost, true, BoostType.Attack, 0.1f, hero, skillParent);
        hero.Controller.HandleEntityBoost(dmgBoosting);
      }
    }

    public override bool Activate(IEntityControllable target) {
      Vector3 distance = target.Position - hero.Position;
      // The slide stops short by both radii so the hero ends touching the target; 10 units apart
      // with radii 1 and 0.5 gives an 8.5 unit slide.
      distance = distance.normalized * ((target.Position - hero.Position).magnitude - target.Radius - hero.Radius);

      // Travel time grows with the square of distance over range: at half range it is 0.9 * 0.25 =
      // 0.225 seconds, at full range 0.9.
      float timeOfTravel = 0.9f*(target.Position - hero.Position).sqrMagnitude / (skillParent.Range*skillParent.Range);
      hero.Controller.SlideToPosition(hero.Position + distance, timeOfTravel);
      this.target = target;
      skillParent.RunFunAfterTime(BeginCombo, timeOfTravel);
      return true;
    }

    private void BeginCombo() {
      if (hero.IsStunned || hero.IsSilenced) return;
      ultiCounter = 0;
      dmg = CalcStr(dmgStr);
      // Damage is set once per combo; the fourth strike's doubling only changes this field, and
      // the next BeginCombo resets it.
      dmg = ScaleToAP(dmg, 0.15f);

      if (!target.IsBuilding) target.Controller.HandleEntityBoost(new EntityBoost(1, false, BoostType.Stunned, 2, hero, skillParent));

      HitTarget();
    }

    private void HitTarget() {
      if (hero.IsStunned || hero.IsSilenced || hero.AttackTarget == null || hero.AttackTarget.Id != target.Id) return;

      ultiCounter++;

      if (ultiCounter == 4 && target.IsMover) {
        if (((IMoverControllable)target).IsBleeding) {
          EffectManager.CreateFxEffect(powerStabFX, Singleton<EffectManager>.instance.trans, target.ShootStartPosition, Quaternion.identity);
          hero.SetTemporaryAnimationState(200000, 1, 0.5f);
          dmg *= 2f;
        }
      } else {
        EffectManager.CreateFxEffect(stabFX, Singleton<EffectManager>.instance.trans, target.ShootStartPosition, Quaternion.identity);
        hero.SetTemporaryAnimationState(100000, 1, 0.5f);
      }

      Vector3 distance = target.Position - hero.Position;
      float travel = (target.Position - hero.Position).magnitude;

      if (travel > hero.AttackRange + target.Radius + hero.Radius) {
        distance = distance.normalized * (travel - target.Radius);
        hero.Controller.SlideToPosition(hero.Position + distance, 0.1f);
      }

      target.Controller.HandleHit(dmg, hero, skillParent);
      if (ultiCounter < 4) skillParent.RunFunAfterTime(HitTarget, 0.5f);
    }
  }
}
