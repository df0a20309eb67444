using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

/// <summary>
/// Master rules of a unit that fights: it drops dead or unreachable targets, picks the nearest
/// enemy it sees when auto-targeting is on, and attacks while the target is in range.
/// </summary>
public abstract class AttackerMasterController : EntityMasterController
{
	protected abstract IAttackerControllable Attacker { get; }

	public override void Initialize()
	{
		base.Initialize();
		Attacker.AttackTarget = null;
	}

	protected override void Update()
	{
		base.Update();
		if (!isInitialized || Attacker == null || !Attacker.Inited || !Attacker.IsAlive)
			return;

		UpdateCast();
		UpdateTarget();
		UpdateAttack();
	}

	/// <summary>
	/// A cast lasts its skill's cast time; then the unit stands, and keeps its target only when
	/// the skill sends it back to the target it fought.
	/// </summary>
	protected virtual void UpdateCast()
	{
		if (Attacker.State != EntityState.Cast)
			return;
		Skill skill = Attacker.LastCastedSkill;
		if (skill != null && Time.time - Attacker.LastStateChangeTime < skill.CastTime)
			return;
		if (skill == null || skill.AfterCastBehaviour != BehaviourAfterCast.BackToLastTarget)
			Attacker.AttackTarget = null;
		Attacker.State = EntityState.Idle;
	}

	/// <summary>
	/// Clears a target that died or can no longer be targeted, and looks for a new one.
	/// </summary>
	protected virtual void UpdateTarget()
	{
		IEntityControllable target = Attacker.AttackTarget;
		if (target != null && (!target.IsAlive || !Attacker.CanTargetEnemy(target)))
		{
			Attacker.AttackTarget = null;
			target = null;
		}

		if (target == null && Attacker.IsAutoTargetEnabled && CanAutoTarget())
		{
			IEntityControllable enemy = FindNearestEnemy(AutoTargetRange);
			if (enemy != null)
				Attacker.AttackTarget = enemy;
		}
	}

	/// <summary>
	/// Units that do not move only take targets already in attack range.
	/// </summary>
	protected virtual float AutoTargetRange
	{
		get { return Attacker.AttackRange; }
	}

	protected virtual bool CanAutoTarget()
	{
		return Attacker.State != EntityState.Cast;
	}

	protected virtual void UpdateAttack()
	{
		if (Attacker.State == EntityState.Cast)
			return;

		IEntityControllable target = Attacker.AttackTarget;
		if (target != null && Attacker.HasInAttackRange(target) && !Attacker.IsStunned && !Attacker.IsDisarmed)
		{
			if (Attacker.State != EntityState.Attack)
				Attacker.State = EntityState.Attack;
		}
		else if (Attacker.State == EntityState.Attack)
		{
			Attacker.State = EntityState.Idle;
		}
	}

	/// <summary>
	/// The nearest living enemy within range that this attacker may target, or null.
	/// </summary>
	protected IEntityControllable FindNearestEnemy(float range)
	{
		float searchRange = range + Attacker.Radius + 2f;
		List<Entity> found = QuadTreeFinder.FindCircle(Attacker.QuadTreePosition, searchRange);
		IEntityControllable best = null;
		float bestDist = float.MaxValue;
		foreach (Entity candidate in found)
		{
			if (candidate == null || candidate.Id == Attacker.Id || !Attacker.CanTargetEnemy(candidate))
				continue;
			if (!Attacker.HasInRange(candidate, range))
				continue;
			float dist = (candidate.Position - Attacker.Position).sqrMagnitude;
			if (dist < bestDist)
			{
				bestDist = dist;
				best = candidate;
			}
		}
		return best;
	}

	public override void HandleHit(float dmg, IAttackerControllable attacker, Skill skill, bool forceDmg = false)
	{
		base.HandleHit(dmg, attacker, skill, forceDmg);

		// A unit without a target turns on whoever hits it, when it can reach it.
		if (Attacker.IsAlive && Attacker.AttackTarget == null && attacker != null && Attacker.IsAutoTargetEnabled && Attacker.CanTargetEnemy(attacker) && Attacker.HasInRange(attacker, AutoTargetRange))
			Attacker.AttackTarget = attacker;
	}

	public override void Respawn(Vector3 pos)
	{
		Attacker.AttackTarget = null;
		base.Respawn(pos);
	}
}
