using System;
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using Assets._Controller.Dispatcher;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Client copy of an entity: it applies the properties and actions the game master sends, and
/// predicts regeneration between two updates. Damage and deaths are decided by the master.
/// </summary>
public abstract class EntitySlaveController : EntityController, IEntityController
{
	/// <summary>
	/// Keys of the properties in an entity update.
	/// </summary>
	protected enum Property : byte
	{
		STATE,
		LOST_LIFE,
		EXP,
		ATTACK_TARGET,
		VISIBLE_FOR_ENEMIES,
		SERVER_TIME,
		POSITION,
		POSITION_TELEPORT_END,
		PREDICTED_PATH,
		MOVE_TARGET_POSITION,
		DIRECTION_OF_JOY,
		SLIDE_POSITION,
		SLIDE_VELOCITY,
		SLIDE_MAX_TIME,
		SLIDE_TIME,
		TIE_POSITION,
		TIE_TIME,
		TIME_TO_FLY,
		FLY_START_TIME,
		FLY_OFFSET,
		LOST_MANA,
		RESPAWN_INTERVAL,
		SCORE,
		INVENTORY,
		CONSUMABLE_INVENTORY,
		WALLET,
		STANCE,
		SKILL_LEVELS,
		SKILL_IN_QUEUE,
		ITEM_IN_QUEUE,
		KILLS_IN_ROW,
		DROP_PICK_UP,
		COMMANDS,
		SPAWN_OWNER,
		LOOK_AT_POSITION,
		LANE,
		CURRENT_WAYPOINT,
		TARGET_ID,
		START_POSITION,
		END_POSITION,
		POINTS
	}

	/// <summary>
	/// KEY holds the kind of action (SKILL1..SKILL4, TELEPORT, ITEM); ID, NUMBER and BY_POSITION
	/// hold its arguments. The argument keys sit above the property keys so both fit in one table.
	/// </summary>
	protected enum Action : byte
	{
		SKILL1 = 0,
		SKILL2 = 1,
		SKILL3 = 2,
		SKILL4 = 3,
		TELEPORT = 10,
		ITEM = 11,
		KEY = 200,
		ID = 201,
		NUMBER = 202,
		BY_POSITION = 203
	}

	private const float regenTick = 1f;

	protected bool isInitialized;
	private float nextRegenTime;

	public virtual event Action<float, IAttackerControllable, Skill> onHandleHit;
	public event Action<float, IAttackerControllable, Skill> onHandleSupport;
	public virtual event OnHandleKill onHandleKill;

	public bool IsEntityMaster
	{
		get { return false; }
	}

	public virtual bool IsLocalInput
	{
		get
		{
			IHeroControllable hero = Entity as IHeroControllable;
			return hero != null && hero.IsControlledByLocalInput;
		}
	}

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
		nextRegenTime = Time.time + regenTick;
		Entity.PostInitialize();
	}

	protected virtual void Update()
	{
		if (!isInitialized || Entity == null || !Entity.Inited)
			return;
		UpdateController();
	}

	public virtual void UpdateController()
	{
		UpdateRegen();
		Entity.UpdateEntity(false);
	}

	/// <summary>
	/// Once a second adds one second of life regeneration; true on the frames where that happens.
	/// </summary>
	public virtual bool UpdateRegen()
	{
		if (Time.time < nextRegenTime)
			return false;
		nextRegenTime = Time.time + regenTick;
		if (Entity.IsAlive && Entity.LostLife > 0)
			Entity.LostLife = Mathf.Clamp(Entity.LostLife - Entity.LifeRegen * regenTick, 0, Entity.MaxLife);
		return true;
	}

	/// <summary>
	/// Entry point of an update from the game master: an action, when the table carries one, then
	/// the properties.
	/// </summary>
	public virtual void UpdateQueues(Hashtable hashtable, bool containsAllEntities = false)
	{
		if (hashtable == null)
			return;
		if (hashtable.ContainsKey((byte)Action.KEY))
			hashtable = PlayAction(hashtable);
		UpdateProperties(hashtable, containsAllEntities);
	}

	protected virtual Hashtable UpdateProperties(Hashtable hashtable, bool overdue)
	{
		if (hashtable.ContainsKey((byte)Property.POSITION))
			Entity.Position = (Vector3)hashtable[(byte)Property.POSITION];

		if (hashtable.ContainsKey((byte)Property.LOST_LIFE))
			Entity.LostLife = (float)hashtable[(byte)Property.LOST_LIFE];

		if (hashtable.ContainsKey((byte)Property.EXP))
			Entity.Exp = (int)hashtable[(byte)Property.EXP];

		if (hashtable.ContainsKey((byte)Property.VISIBLE_FOR_ENEMIES))
			Entity.IsVisibleForEnemies = (bool)hashtable[(byte)Property.VISIBLE_FOR_ENEMIES];

		if (hashtable.ContainsKey((byte)Property.STATE))
		{
			EntityState before = Entity.State;
			EntityState after = (EntityState)(byte)hashtable[(byte)Property.STATE];
			Entity.State = after;
			if (before != EntityState.Dead && after == EntityState.Dead)
				Entity.FireOnDeath();
		}

		return hashtable;
	}

	protected virtual Hashtable PlayAction(Hashtable hashtable)
	{
		return hashtable;
	}

	/// <summary>
	/// Reads where an action is aimed: a target entity, a point, a line or a curve.
	/// </summary>
	protected SkillParams GetSkillData(Hashtable hashtable)
	{
		SkillParams param = new SkillParams();
		if (hashtable.ContainsKey((byte)Property.TARGET_ID) && EntityManager.instance != null)
			param.targetEntity = EntityManager.instance.GetEntity((int)hashtable[(byte)Property.TARGET_ID]);
		if (hashtable.ContainsKey((byte)Property.POSITION))
			param.targetPosition = (Vector3)hashtable[(byte)Property.POSITION];
		if (hashtable.ContainsKey((byte)Property.START_POSITION))
			param.startPosition = (Vector3)hashtable[(byte)Property.START_POSITION];
		if (hashtable.ContainsKey((byte)Property.END_POSITION))
			param.endPosition = (Vector3)hashtable[(byte)Property.END_POSITION];
		if (hashtable.ContainsKey((byte)Property.POINTS))
			param.points = (Vector3[])hashtable[(byte)Property.POINTS];
		return param;
	}

	public virtual void HandleHit(float dmg, IAttackerControllable attacker, Skill skill, bool forceDmg = false)
	{
		if (onHandleHit != null)
			onHandleHit(dmg, attacker, skill);
	}

	public virtual void HandleEntityDeath(IEntityControllable victim, IAttackerControllable attacker, IEnumerable<HitInfo> assisters)
	{
	}

	public virtual void HandleSupport(float heal, IAttackerControllable supporter, Skill skill)
	{
		if (heal >= 0 && onHandleSupport != null)
			onHandleSupport(heal, supporter, skill);
	}

	public override void HandleEntityBoost(EntityBoost boost)
	{
		if (boost != null && Entity.IsAlive)
			Entity.OnBoostRecieve(boost);
	}

	public virtual void Respawn(Vector3 pos)
	{
		Entity.Reset();
		Entity.Position = pos;
		Entity.Active = true;
		Entity.State = EntityState.Idle;
		Entity.LocalEntity.FireOnRespawn();
	}

}
