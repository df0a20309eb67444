/*
 * Behaviour-tree checks and actions for a spawned attacker: lifetime, enemies in range and skill
 * use, plus firing the skill and marking itself dead. Initialize must run first, since every
 * member reads the entity it stores. A self-destructing spawn dies one second after its skill.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._AI;
using Assets._AI.Actions;
using Assets._Controllable.BasicEntity;
using UnityEngine;
using React;

using Object = UnityEngine.Object;

class AttackingSpawnActions : AttackerActions
{
    public float minLifeTime;
		
		/// <summary>
		/// Set only by UseSkill and never cleared, so it stays true afterwards.
		/// </summary>
		protected bool isSkillUsed;

    public AttackingSpawnActions()
    {
    }

    protected IAttackingSpawnControllable AttackingSpawn { get; set; }



    public override void Initialize(IEntityControllable entity)
    {
        // Throws InvalidCastException if the entity lacks this interface.
        AttackingSpawn = (IAttackingSpawnControllable) entity;
				base.Initialize(entity);
    }

    public bool IsMinLifeTimeExpired()
    {
        // With InitTime 10 and minLifeTime 3, this turns true only after time 13.
        return Entity.LocalEntity.InitTime + minLifeTime < Time.time;
    }

    public bool IsEnemyInAttackRange() {
				// Gathers candidates within attack range, then returns on the first hostile one in
				// reach; an empty area gives false.
				ICollection<Entity> entities = GetEntitiesInArea(Attacker.AttackRange);
				foreach (Entity entity in entities) {
					if (AttackingSpawn.IsEnemy(entity) && Attacker.HasInAttackRange(entity, 0f)) {
						return true;
					}
				}
				return false;
		}


    public IEnumerator<NodeResult> UseSkill()
    {
        AttackingSpawn.UseSkill();
				isSkillUsed = true;
        // Death waits one second, unlike KillThyself.
        if (AttackingSpawn.IsSelfDestruct)
            StartCoroutine(KillThyselfAfterSecond());
        yield return NodeResult.Success;

    }

    public bool IsExpired()
    {
        // Zero life left counts as expired.
        return AttackingSpawn.LifeTimeLeft <= 0;
    }

    public IEnumerator KillThyselfAfterSecond()
    {
        yield return new WaitForSeconds(1);
        AttackingSpawn.State = EntityState.Dead;
    }

    public IEnumerator<NodeResult> KillThyself()
    {
        AttackingSpawn.State = EntityState.Dead;
        yield return NodeResult.Success;
    }
		
		public bool IsSkillUsed() {
			return isSkillUsed;
		}
		
		public bool IsSkillUnUsed() {
			return !isSkillUsed;
		}

}
