/*
 * A targeted dash: Activate slides the hero to the chosen point over 0.6 seconds, computes the
 * damage and slow values for this cast, and attaches slash effects to the weapon bones. When the
 * skill's bullet touches a mover, OnBulletHit plays weapon hit effects, slows the target if it is
 * already bleeding, stuns it, deals the stored damage and then applies bleeding. OnBulletExplode
 * resets the animation state and releases the slash effects. Initialize must run first, because it
 * reads the three command strings and builds the boosts that later calls reuse.
 */
namespace ScriptableSkills {
  using Assets._Controllable.BasicEntity;
  using Assets._Controllable._EntityPreferences;
  using UnityEngine;

  public class AimForTheLegs : ScriptableSkill {
    // Значения задаваемую через функции - пример: @D#0.5
    private string adScaleStr;
    private string speedChangeStr;
    private string slowDownTimeStr;
    private float dmg;
    private EntityBoost bleeding;
    private EntityBoost cripple;
    private EntityBoost stun;

    private string fxSlashes = "VFX_Dash_Slashes";
    private Transform[] slashesFX;

    public AimForTheLegs() : base() {
    }

    //Начального значения скилла!
    public override void Initialize(string[] commands, Skill skillParent) {
      base.Initialize(commands, skillParent);
      adScaleStr = commands[0];
      speedChangeStr = commands[1];
      slowDownTimeStr = commands[2];
      bleeding = new EntityBoost(1, false, BoostType.Bleeding, 3f, hero, skillParent);
      cripple = new EntityBoost(0, false, BoostType.MSpeed, 0, hero, skillParent);
      stun = new EntityBoost(1, false, BoostType.Stunned, 0.5f, hero, skillParent);
    }

    public override bool Activate(Vector3 beg, Vector3 end) {
      // The shared cripple boost is rewritten on each cast, so every hit of one cast uses the same
      // slow value and duration.
      cripple.activeTime = CalcStr(slowDownTimeStr);
      cripple.val = CalcStr(speedChangeStr);

      float slideTime = 0.6f;
      hero.Controller.SlideToPosition(end, slideTime);
      // Damage is computed once per cast and stored for OnBulletHit, with a base of zero and the
      // evaluated scale as the second ScaleToAP argument.
      dmg = ScaleToAP(0f, CalcStr(adScaleStr));

      MainRenderer mrnd = hero.LocalEntity.MainRendererComponent;
      if (mrnd && mrnd.fxForWeapons.Count > 0 && hero.LocalEntity.CurrentMorphEffect == null) {
        // Effects are created only when a renderer exists, it has weapon effects and no morph is
        // active; otherwise the array stays null, which OnBulletExplode checks.
        slashesFX = new Transform[mrnd.weaponBones.Count];
        for (int index = 0; index < mrnd.weaponBones.Count; index++) {
          slashesFX[index] = EffectManager.CreateFxEffect(fxSlashes, mrnd.weaponBones[index], mrnd.weaponBones[index].position, mrnd.weaponBones[index].rotation);
        }
      }

      return true;
    }


    public override void OnBulletHit(IEntityControllable target) {
      base.OnBulletHit(target);
      if (target.IsMover) {
        MainRenderer mrnd = hero.LocalEntity.MainRendererComponent;
        if (mrnd && mrnd.fxForWeapons.Count > 0 && hero.LocalEntity.CurrentMorphEffect == null) {
          for (int index = 0; index < mrnd.fxForWeapons.Count; index++) {
            Transform fxForWeapon = mrnd.fxForWeapons[index];
            if (fxForWeapon == null) continue;
            Transform t = (Transform)Object.Instantiate(fxForWeapon, mrnd.weaponBones[index].position, mrnd.weaponBones[index].rotation);
            t.parent = mrnd.weaponBones[index];
          }
        }
        IMoverControllable moverTarget = (IMoverControllable)target;
        // Only targets that were bleeding before this hit are slowed, because this hit's own
        // bleeding is added last.
        if (moverTarget.IsBleeding) moverTarget.Controller.HandleEntityBoost(cripple);
        moverTarget.Controller.HandleEntityBoost(stun);
        moverTarget.Controller.HandleHit(dmg, hero, skillParent);
        moverTarget.Controller.HandleEntityBoost(bleeding); //обязательно после дамага, иначе инверт
      }
    }

    public override void OnBulletExplode(Vector3 pos) {
      base.OnBulletExplode(pos);
      hero.SetAnimationState(0, 1);
      if (slashesFX != null) {
        for (int index = 0; index < slashesFX.Length; index++) {
          EffectManager.ReleaseOrDestroyGameObject(slashesFX[index]);
        }
        // Clearing the array stops a later explode from releasing the same effects twice.
        slashesFX = null;
      }
    }
  }
}
