/*
 * Sends three expanding damage waves around the hero, 0.65 seconds apart. Activate computes
 * damage, resets the wave counter, emits the first wave at once and starts the skill's audio for
 * its work time; EmitWaves reschedules itself until three waves have gone out. Each wave hits
 * every targetable enemy within a radius that grows by 0.5 per wave, adds 10 damage per wave after
 * the first, and slows movers from the second wave on. Customization values read in PostInitialize
 * scale damage and radius and lengthen the slow.
 */
namespace ScriptableSkills {
  using System.Collections.Generic;
  using Assets._Controllable.BasicEntity;
  using Assets._Controllable._EntityPreferences;
  using QTree;
  using UnityEngine;
  using Assets._Manager;
  public class Earthquake : ScriptableSkill {
    private float dmg;
    private string dmgStr;
    private int waveCounter;
    private EntityBoost slow;
    private AudioEvent audioEvent;

    // кастомизированные значения
    private float customDmg;
    private float customRadius;
    private float customSlowTime;

    public Earthquake() : base() {
    }

    public override void Initialize(string[] commands, Skill skillParent) {
      base.Initialize(commands, skillParent);
      dmgStr = commands[0];
      slow = new EntityBoost(0, false, BoostType.MSpeed, 1, hero, skillParent);
    }

    public override void PostInitialize() {
      // Получение кастомизированных значений
      customDmg = CustomizationValue(0) + 1f;
      customRadius = CustomizationValue(1) + 1f;
      customSlowTime = CustomizationValue(2);
      slow.activeTime += customSlowTime;
      skillParent.ExplosionRange *= customRadius;
    }

    public override bool Activate() {
      dmg = CalcStr(dmgStr);
      dmg = ScaleToAP(dmg) * customDmg;
      waveCounter = 0;
      EmitWaves();
      
      audioEvent = skillParent.GetAudioEvent(SkillAudioEventCode.TrollEarthquke);
	  Singleton<AudioManager>.instance.PlaySpecialEvent(hero, audioEvent, hero.Trans, skillParent.WorkTime);
	  
      return true;
    }

    void EmitWaves() {
      // Any of these states ends the skill early by force-exploding the pending bullet.
      if (waveCounter >= 3 || hero.IsStunned || hero.IsWorldBaned || hero.IsForcedToMove || hero.State == EntityState.Dead) {
        if (lastBullet != null && !lastBullet.IsExploded) lastBullet.ForceExplode();
        return;
      }

      waveCounter++;
      List<Entity> ents = QuadTreeFinder.FindCircle(
        hero.QuadTreePosition,
        skillParent.ExplosionRange + 0.5f * (waveCounter - 1)
      );
      foreach (Entity ent in ents) {
        if (!ent.IsTargetable || ent.EntityTeam == hero.EntityTeam) continue;
        ent.Controller.HandleHit(dmg + 10*(waveCounter-1), hero, skillParent);
        if (ent.IsMover && waveCounter > 1) {
          Mover m = (Mover)ent;
          // Wave 2 slows by a third of base move speed and wave 3 by two thirds; a base speed of 6
          // gives -1.98, then -3.96.
          slow.val = -m.MoveSpeedBaseValue * (waveCounter == 2 ? 0.33f : 0.66f);
          m.Controller.HandleEntityBoost(slow);
        }
      }

      if (waveCounter < 3) {
        skillParent.RunFunAfterTime(EmitWaves, 0.65f);
      }
    }

    public override void OnBulletExplode(Vector3 pos) {
      // Данный код будет выполняться при взрыве только для данного скилла
      // Для всех остальных будут использоваться стандартные взрывы
      base.OnBulletExplode(pos);
    }
  }
}
