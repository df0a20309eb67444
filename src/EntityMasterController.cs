using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using UnityEngine;

/// <summary>
/// Runs the rules for one entity on the game master: takes hits and support, applies boosts,
/// hands out the rewards of a death and brings the entity back on respawn.
/// </summary>
public abstract class EntityMasterController : EntityController, IEntityController
{
	protected bool isInitialized;

	public virtual event Action<float, IAttackerControllable, Skill> onHandleHit;
	public event Action<float, IAttackerControllable, Skill> onHandleSupport;
	public virtual event OnHandleKill onHandleKill;

	public bool IsEntityMaster
	{
		get { return true; }
	}

	public virtual bool IsLocalInput
	{
		get { return false; }
	}

	/// <summary>
	/// The controller sits on the entity or on one of its children.
	/// </summary>
	protected T GetEntityComponent<T>() where T : Component
	{
		T component = GetComponent<T>();
		if (component == null)
			component = GetComponentInParent<T>();
		return component;
	}

	public virtual void Initialize()
	{
		isInitialized = true;
		Entity.PostInitialize();
	}

	protected virtual void Update()
	{
		if (!isInitialized || Entity == null || !Entity.Inited)
			return;

		UpdateRegen();
		Entity.UpdateEntity(true);
	}

	/// <summary>
	/// Adds a second of life regeneration, spread over the frame time.
	/// </summary>
	public virtual bool UpdateRegen()
	{
		if (!Entity.IsAlive || Entity.LostLife <= 0 || Entity.LifeRegen == 0)
			return false;

		Entity.LostLife = Mathf.Clamp(Entity.LostLife - Entity.LifeRegen * Time.deltaTime, 0, Entity.MaxLife);
		return true;
	}

	/// <summary>
	/// Called when an ally nearby was attacked; units that defend their allies override it.
	/// </summary>
	public virtual void AnswerHelpCall(IEntityControllable attacked)
	{
	}

	public virtual void HandleHit(float dmg, IAttackerControllable attacker, Skill skill, bool forceDmg = false)
	{
		if (!isInitialized || !Entity.IsAlive)
			return;
		if (!forceDmg && !Entity.IsTargetable)
			return;

		float real = Entity.ReceiveHit(dmg, attacker, skill);

		if (onHandleHit != null)
			onHandleHit(real, attacker, skill);

		if (Entity.State == EntityState.Dead)
			HandleDeath(attacker);
	}

	public virtual void HandleSupport(float heal, IAttackerControllable supporter, Skill skill)
	{
		if (!isInitialized || !Entity.IsAlive)
			return;

		if (heal >= 0)
		{
			Entity.ReceiveSupport(heal, supporter, skill);
			if (onHandleSupport != null)
				onHandleSupport(heal, supporter, skill);
			return;
		}

		// A negative support takes life without resistances and without a killer of its own.
		Entity.LostLife = Mathf.Min(Entity.MaxLife, Entity.LostLife - heal);
		if (Entity.Life <= 0)
		{
			Entity.State = EntityState.Dead;
			Entity.FireOnDeath();
			HandleDeath(supporter);
		}
	}

	/// <summary>
	/// Pays the rewards of this entity's death to the heroes and tells the entity manager.
	/// </summary>
	protected virtual void HandleDeath(IAttackerControllable attacker)
	{
		IAttackerControllable killer = Entity.Killer ?? Entity.ComputeLastKiller() ?? attacker;
		Entity.Killer = killer;

		List<HitInfo> assisters = new List<HitInfo>();
		if (EntityManager.instance != null)
		{
			foreach (IHeroControllable hero in EntityManager.instance.GetEntitiesOfType(EType.Hero).OfType<IHeroControllable>())
			{
				if (killer != null && hero.Id != killer.Id && hero.IsAlive && hero.EntityTeam == killer.EntityTeam && Entity.HasInRange(hero, hero.VisibilityRange))
				{
					HitInfo info = new HitInfo();
					info.hitter = hero;
					info.time = (int)(Time.time * 1000);
					assisters.Add(info);
				}

				KillState killState = hero.UpdateEntityDeath(Entity.LocalEntity, killer);
				if (killState != KillState.None && hero.Controller != null)
				{
					EntityMasterController heroController = hero.Controller as EntityMasterController;
					if (heroController != null)
						heroController.FireOnHandleKill(Entity, killState);
				}
			}
			EntityManager.instance.NotifyAboutDeath(Entity, killer, assisters);
		}
		HandleEntityDeath(Entity, killer, assisters);
	}

	protected void FireOnHandleKill(IEntityControllable victim, KillState killState)
	{
		if (onHandleKill != null)
			onHandleKill(victim, killState);
	}

	public virtual void HandleEntityDeath(IEntityControllable victim, IAttackerControllable attacker, IEnumerable<HitInfo> assisters)
	{
	}

	public override void HandleEntityBoost(EntityBoost boost)
	{
		if (boost == null || !Entity.IsAlive)
			return;
		boost.Restart();
		Entity.OnBoostRecieve(boost);
	}

	/// <summary>
	/// Brings the entity back to life at pos with full life.
	/// </summary>
	public virtual void Respawn(Vector3 pos)
	{
		Entity.Reset();
		Entity.FixedPosition = pos;
		Entity.Active = true;
		Entity.State = EntityState.Idle;
		Entity.LocalEntity.FireOnRespawn();
	}

}
