/*
 * Builds a tower whose single skill is an aura, created by name during Initialize at level 1. The
 * tower keeps references to the aura's ally and enemy boost lists and sets each boost's activeTime
 * to 1. FindSkillId and GetSkill map that one aura to and from the SkillAura id.
 */
using System.Collections.Generic;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using UnityEngine;
using Assets._Controllable._StatPreferences;

namespace Assets._Controllable.HealingTower
{
    public class HealingTower : Attacker, IHealingTowerControllable
    {
        public string skillAuraName;
        internal Skill skillAura;

        internal List<EntityBoost> boosts;
        internal List<EntityBoost> enemyBoosts;

        #region Graphic related

        public Transform[] targetsCatchPoints;

        #endregion

        public override void Awake()
        {
            base.Awake();
            EntityType = Assets._Controllable.BasicEntity.EType.HealingTower;
        }

        public override void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId)
        {
            base.Initialize(controller, initValues, team, entityId);
            skillAura = SkillManager.CreateSkill(skillAuraName, this);
            skillAura.Level = 1;
            // The loops below set activeTime on the boost objects held in these two lists.
            boosts = skillAura.AllyBoosts;
            enemyBoosts = skillAura.EnemyBoosts;

            foreach (var item in boosts)
            {
                item.activeTime = 1f;
            }
            foreach (var eb in enemyBoosts)
            {
                eb.activeTime = 1f;
            }
        }

        /// <summary>
        /// Gets the id of the given skill
        /// </summary>
        /// <returns>id of skill or -1 if not found</returns>
        public override int FindSkillId(Skill skill)
        {
            // The match is by reference, so only this tower's own aura instance yields the
            // SkillAura id and any other skill gets -1.
            if (skill == skillAura)
                return (int)PlayerSkillId.SkillAura;
            return -1;
        }

        /// <summary>
        /// Gets the skill with the given id
        /// </summary>
        /// <param name="id">Id of skill</param>
        /// <returns>Skill or null if id wasn't found</returns>
        public override Skill GetSkill(int id)
        {
            if (id == (int)PlayerSkillId.SkillAura)
                return skillAura;
            // Any id other than SkillAura logs a warning and returns null.
            Debug.LogWarning("Not found skill " + id);
            return null;
        }
    }
}
