using System;
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using Assets._Controller.Dispatcher;
using Assets._Network.Codes;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Client copy of an entity: it applies the properties and actions the game master sends, and
/// predicts regeneration between two updates. Damage and deaths are decided by the master.
/// </summary>
public abstract class EntitySlaveController : EntityController, IEntityController
{
	/// <summary>
	/// Keys of the properties in an entity update: the codes the senders write them under
	/// (EntityProperty). SERVER_TIME is the time of the packet that brought them.
	/// </summary>
	protected enum Property : byte
	{
		STATE = EntityProperty.State,
		LOST_LIFE = EntityProperty.LostLife,
		EXP = EntityProperty.Experience,
		ATTACK_TARGET = EntityProperty.AttackTarget,
		VISIBLE_FOR_ENEMIES = EntityProperty.VisibleForEnemies,
		SERVER_TIME = EntityProperty.Time,
		POSITION = EntityProperty.Position,
		POSITION_TELEPORT_END = EntityProperty.FixedPosition,
		PREDICTED_PATH = EntityProperty.PredictedPath,
		MOVE_TARGET_POSITION = EntityProperty.MoveTargetPosition,
		DIRECTION_OF_JOY = EntityProperty.Direction,
		SLIDE_POSITION = EntityProperty.SlidePosition,
		SLIDE_VELOCITY = EntityProperty.SlideV,
		SLIDE_MAX_TIME = EntityProperty.MaxSlideTime,
		SLIDE_TIME = EntityProperty.TimeToStopSlide,
		TIE_POSITION = EntityProperty.BindPosition,
		TIE_TIME = EntityProperty.TimeToStopBind,
		TIME_TO_FLY = EntityProperty.TimeToStopFly,
		FLY_START_TIME = EntityProperty.FlyStartTime,
		FLY_OFFSET = EntityProperty.FlyOffset,
		LOST_MANA = EntityProperty.ManaLost,
		RESPAWN_INTERVAL = EntityProperty.RespawnInterval,
		SCORE = EntityProperty.Score,
		INVENTORY = EntityProperty.Inventory,
		CONSUMABLE_INVENTORY = EntityProperty.ConsumableInventory,
		WALLET = EntityProperty.Wallet,
		STANCE = EntityProperty.Stance,
		SKILL_LEVELS = EntityProperty.Skill,
		SKILL_IN_QUEUE = EntityProperty.SkillInQueue,
		ITEM_IN_QUEUE = EntityProperty.ItemInQueue,
		KILLS_IN_ROW = EntityProperty.KillsInRow,
		DROP_PICK_UP = EntityProperty.DropPickedUp,
		COMMANDS = EntityProperty.Commands,
		SPAWN_OWNER = EntityProperty.OwnerID,
		LOOK_AT_POSITION = EntityProperty.LookAtPosition,
		LANE = EntityProperty.Lane,
		CURRENT_WAYPOINT = EntityProperty.Waypoint,
		TARGET_ID = ActionProperty.AttackTarget,
		START_POSITION = ActionProperty.StartPosition,
		END_POSITION = ActionProperty.EndPosition,
		POINTS = ActionProperty.CurvePoints
	}

	/// <summary>
	/// An action's table, one of those the senders queue under EntityProperty.Actions: KEY holds
	/// its kind (SKILL1, TELEPORT, ITEM, EntityAction's codes), the others its arguments
	/// (ActionProperty's codes); where it is aimed is read with the Property keys.
	/// </summary>
	protected enum Action : byte
	{
		SKILL1 = EntityAction.CastSkill,
		TELEPORT = EntityAction.Teleport,
		ITEM = EntityAction.UseItem,
		KEY = ActionProperty.ActionType,
		SKILL_ID = ActionProperty.SkillId,
		ID = ActionProperty.ItemId,
		NUMBER = ActionProperty.ItemSlotId,
		BY_POSITION = ActionProperty.Time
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
	/// Entry point of an update from the game master: the actions it carries, in their order,
	/// then the properties.
	/// </summary>
	public virtual void UpdateQueues(Hashtable hashtable, bool containsAllEntities = false)
	{
		if (hashtable == null)
			return;
		Dictionary<byte, object> actions = hashtable[(byte)EntityProperty.Actions] as Dictionary<byte, object>;
		if (actions != null)
		{
			for (byte i = 0; actions.ContainsKey(i); i++)
				PlayAction((Hashtable)actions[i]);
		}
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
