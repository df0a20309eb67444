/*
 * Drives the hero's LostMana from repeated Activate calls: every half second it recounts enemy
 * bleeding movers near the hero and, at most once a second, lowers LostMana by one, while the
 * latest count is subtracted on every call. In stance 1 each call adds 2 to LostMana and falls
 * back to stance 0 once mana drops below 1; skill 2 is activable only in stance 0 at full mana.
 * Kills and assists from onHandleKill lower LostMana by 30 or 15.
 */
namespace ScriptableSkills {
  using System.Collections.Generic;
  using Assets._Controllable.BasicEntity;
  using QTree;
  using UnityEngine;

  public class Bloodlust : ScriptableSkill {

    private float lastSearchTime;
    private int countOfBleedingUnits;
    private float lastRegenTime;
    private IEntityControllable lastVictim;


    public Bloodlust() : base() {
    }

    public override void Initialize(string[] commands, Skill skillParent) {
      base.Initialize(commands, skillParent);
      hero.Controller.onHandleKill += OnHandleKill;
    }

    public override bool Activate() {
      if (lastSearchTime + 0.5f < Time.time) {
        countOfBleedingUnits = 0;

        // The rectangle starts 4 units below the hero on x and z and is 8 wide, so it reaches 4
        // units each way.
        List<Entity> ents = QuadTreeFinder.FindRect(hero.Position.x - 4, hero.Position.z - 4, 8, 8);
        foreach (var ent in ents) {
          if (ent.EntityTeam != hero.EntityTeam && ent.IsMover && ((IMoverControllable)ent).IsBleeding) countOfBleedingUnits++;
        }
        lastSearchTime = Time.time;

        if (lastRegenTime + 1 < Time.time) {
          lastRegenTime = Time.time;
          hero.LostMana--;
        }
      }


      if (countOfBleedingUnits > 0) hero.LostMana -= countOfBleedingUnits;

      if (hero.Stance == 0 && hero.Mana == hero.MaxMana) {
        hero.GetSkill(2).IsActivable = true;
      } else {
        if (hero.Stance == 1) {
          hero.LostMana += 2;
          if (hero.Mana < 1) hero.Stance = 0;
        }
        hero.GetSkill(2).IsActivable = false;
      }


      return true;
    }

    private void OnHandleKill(IEntityControllable victim, KillState killState) {
      if (killState == KillState.Assist || killState == KillState.MinionAssist || killState == KillState.Assist) {
        hero.LostMana -= 15;
      } else if (killState == KillState.Killer || killState == KillState.MinionKiller || killState == KillState.TowerKiller) {
        hero.LostMana -= 30;
      }
    }
  }
}
