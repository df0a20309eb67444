using System.Collections.Generic;
using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Pathfinding;
using React;
using UnityEngine;

namespace Assets._AI.Actions
{
    /// <summary>
    /// What a bot hero does, for its behaviour tree: it learns its skills, goes home when its life
    /// runs low, fights the enemy it sees with its skills and attacks, and otherwise walks its lane
    /// toward the enemy's base (on a map without lanes, toward the nearest enemy).
    /// </summary>
    public class HeroActions : AttackerActions
    {
        /// <summary>
        /// Below this share of its life the hero goes home.
        /// </summary>
        public float retreatLife = 0.3f;

        /// <summary>
        /// A waypoint this close counts as reached.
        /// </summary>
        public float waypointReach = 2f;

        private IHeroControllable hero;
        private IEntityControllable enemy;
        private Waypoints lane;
        private int waypoint;

        public override void Initialize(IEntityControllable entity)
        {
            hero = (IHeroControllable)entity;
            lane = null;
            waypoint = 0;
            base.Initialize(entity);
        }

        /// <summary>
        /// Spends the hero's skill points where they can go, first skill first. Ends with Failure,
        /// so the tree goes on to the next choice.
        /// </summary>
        public IEnumerator<NodeResult> LearnSkills()
        {
            for (int i = 0; i < hero.GetSkillCount(); i++)
            {
                if (InputController.IsSkillAvailable(i, hero))
                    hero.SetSkillLvl(i, hero.GetSkill(i).Level + 1);
            }
            yield return NodeResult.Failure;
        }

        public bool IsLowOnLife()
        {
            return hero.Life < hero.MaxLife * retreatLife && !hero.HasInRange(hero.SpawnPoint, waypointReach);
        }

        public IEnumerator<NodeResult> GoHome()
        {
            hero.MoveTargetPosition = hero.SpawnPoint;
            waypoint = 0;
            yield return NodeResult.Success;
        }

        /// <summary>
        /// True when the hero sees an enemy: the one it fights, else the nearest unit it sees, and a
        /// building only when no unit is near.
        /// </summary>
        public bool SeesEnemy()
        {
            if (hero.AttackTarget != null && hero.CanTargetEnemy(hero.AttackTarget) && hero.HasInVisibilityRange(hero.AttackTarget))
            {
                enemy = hero.AttackTarget;
                return true;
            }
            enemy = EntityManager.instance.GetAllEntities()
                .Where(e => e.Inited && hero.CanTargetEnemy(e) && hero.HasInVisibilityRange(e))
                .OrderBy(e => e.IsBuilding)
                .ThenBy(e => (e.Position - hero.Position).sqrMagnitude)
                .FirstOrDefault();
            return enemy != null;
        }

        /// <summary>
        /// Casts the first ready skill that reaches the enemy (a support skill on the hero itself),
        /// else attacks it.
        /// </summary>
        public IEnumerator<NodeResult> Fight()
        {
            if (!CastSkillAt(enemy) && hero.AttackTarget != enemy)
                hero.AttackTarget = enemy;
            yield return NodeResult.Success;
        }

        private bool CastSkillAt(IEntityControllable target)
        {
            if (hero.IsCastingBlockedByBoostsOrDeath || hero.State == EntityState.Cast)
                return false;
            for (int i = 0; i < hero.GetSkillCount(); i++)
            {
                Skill skill = hero.GetSkill(i);
                if (skill == null || skill.Type == SkillType.Passive || !skill.IsActivable || skill.ManaCost > hero.Mana)
                    continue;
                IEntityControllable aim = skill.Type == SkillType.SelfSupport || skill.Type == SkillType.TargetSupport ? hero : target;
                if (aim != hero && skill.Range > 0 && !hero.HasInRange(aim, skill.Range))
                    continue;
                hero.UseSkill(skill, SkillParams.At(hero, aim));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks to the next waypoint of the lane that starts nearest the hero's spawn, the last one
        /// being the enemy's base; on a map without lanes, toward the nearest enemy.
        /// </summary>
        public IEnumerator<NodeResult> WalkLane()
        {
            if (lane == null)
                lane = FindObjectsOfType<Waypoints>().Where(w => w.points.Length > 0)
                    .OrderBy(w => (w.points[0].position - hero.SpawnPoint).sqrMagnitude).FirstOrDefault();
            if (lane != null)
            {
                while (waypoint < lane.points.Length - 1 && hero.HasInRange(lane.points[waypoint].position, waypointReach))
                    waypoint++;
                hero.MoveTargetPosition = lane.points[waypoint].position;
                yield return NodeResult.Success;
                yield break;
            }
            Entity nearest = EntityManager.instance.GetAllEntities()
                .Where(e => e.Inited && hero.CanTargetEnemy(e))
                .OrderBy(e => (e.Position - hero.Position).sqrMagnitude)
                .FirstOrDefault();
            if (nearest != null)
                hero.MoveTargetPosition = nearest.Position;
            yield return NodeResult.Success;
        }
    }
}
