using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Animations;
using Assets._Client;
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using Assets._Network.Tools;
using QTree;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
	/// <summary>
	/// Base of every unit on the map: life, armor, level and experience, team, visibility, boosts
	/// and the state machine the controllers drive.
	/// </summary>
	public abstract class Entity : MonoBehaviour, IEntityControllable
	{
		public static Color westColor = new Color(0.2f, 0.4f, 1f);
		public static Color eastColor = new Color(1f, 0.25f, 0.2f);
		public static Color noneColor = new Color(0.6f, 0.6f, 0.6f);
		public static Color allyColor = new Color(0.2f, 1f, 0.3f);
		public static Color enemyColor = new Color(1f, 0.2f, 0.2f);

		/// <summary>
		/// Per-unit switches; AutoAttack lets an attacker pick targets by itself.
		/// </summary>
		[Serializable]
		public class EntityOptions
		{
			public bool AutoAttack = true;
		}

		//************ Editor fields
		public Team awakeTeam = Team.None;
		public bool isColorable = true;
		public bool isTargetable = true;
		public bool isActive = true;
		public float respawnInterval = 10f;
		public float deadHidingStart = 1f;
		public float deadHidingEnd = 3f;
		public float radius = 0.5f;
		public Texture2D forceAvatarTexture;
		public FowVisibilityState fowVisibility = FowVisibilityState.Normal;
		public ClickableObject clickableObject;
		public Collider pushCollider;
		public Transform hitTargetTransform;
		public Transform shootOffsetTransform;
		public EntityOptions options = new EntityOptions();

		//************ Events
		public event Action<IEntityControllable> onDeath;
		public event Action<IEntityControllable> onRespawn;
		public event Action<IEntityControllable> onCommand;
		public event Action<IEntityControllable> onUpdateRendering;
		public event Action onPostInitialize;
		public event OnEntityStateChangedHandler onStateChanged;
		public event Action<IEntityControllable, EntityBoost> onBoostReceive;
		public event Action<IEntityControllable, EntityBoost> onBoostRemove;
		public event Action<IEntityControllable, float> onDyingProgressChange;
		public event Action<IEntityControllable, bool> onRenderVisibleChange;
		public event Action<IEntityControllable, float, IAttackerControllable, Skill> onRecieveHit;
		/// <summary>
		/// Raised with the incoming damage before a hit is taken, so boosts it adds count for it.
		/// </summary>
		public event Action<IEntityControllable, float, IAttackerControllable, Skill> onBeforeRecieveHit;
		public event Action<IEntityControllable, float, IAttackerControllable, Skill> onRecieveSupport;
		public event Action<IEntityControllable, bool> onVisibleChange;

		//************ State
		protected IEntityController controller;
		protected EntityVisual entityVisual;
		public IAnimationController animationController;
		protected Transform trans;
		protected EntityState state = EntityState.Idle;
		protected EntityState lastState = EntityState.Idle;
		protected float lastStateChangeTime;
		protected WeaponType weaponType = WeaponType.Melee;
		protected Vector3 shootOffset;
		protected Level level;
		protected EntityInitValues initValues;

		protected LifeManaPreference life;
		protected ArmorPreference armor;
		protected SimplePreference magicResistance;
		protected SimplePreference lifeRegen;
		protected SimplePreference visibilityRange;
		protected SimplePreference chanceToBeSeen;
		protected SimplePreference hypothermia;

		private readonly List<EntityBoost> nonEffectBoosts = new List<EntityBoost>();
		private readonly SendableList<DamageRedirectInfo> damageRedirectList = new SendableList<DamageRedirectInfo>();

		private int id;
		private Team team = Team.None;
		private EType entityType;
		private string entityName;
		private bool inited;
		private bool postInitDone;
		private bool isVisibleForEnemies = true;
		private bool isVisible = true;
		private ExtendedState extendedState;
		private Vector3 spawnPoint;
		private SkinType skinType;
		private Texture2D icon;
		private IAudioEntity audioEntity;
		private MorphEffect currentMorphEffect;
		private MainRenderer mainRendererComponent;
		private Renderer[] renderers;
		private System.Random randomGenerator = new System.Random();
		private float dyingProgress;

		/// <summary>
		/// Game time at which the entity was last initialized.
		/// </summary>
		public float InitTime { get; private set; }

		public virtual void Awake()
		{
			trans = transform;
			if (mainRendererComponent == null)
				mainRendererComponent = GetComponentInChildren<MainRenderer>();
			renderers = GetComponentsInChildren<Renderer>();
			// The entity's sounds: its own component, or the audio object under it (a hero's voice).
			audioEntity = gameObject.GetComponentInChildren(typeof(IAudioEntity)) as IAudioEntity;
		}

		/// <summary>
		/// Sets up the stats from the init values. Called once per spawn before PostInitialize.
		/// </summary>
		public virtual void Initialize(IEntityController controller, EntityInitValues initValues, Team team, int entityId = 0)
		{
			if (trans == null)
				trans = transform;
			this.controller = controller;
			// Of the controllers the entity carries (the master's and the slave's), only this peer's runs.
			foreach (EntityController carried in GetComponentsInChildren<EntityController>(true))
				carried.enabled = ReferenceEquals(carried, controller);
			this.initValues = initValues;
			this.team = team;
			// A unit the game master makes with no id (a skill's spawn, a worker, a drop) takes a free
			// one, so that the other copies tell it from the rest.
			id = entityId != 0 || controller == null || !controller.IsEntityMaster ? entityId : EntityManager.NextFreeId();
			entityName = initValues.entityName;
			isVisibleForEnemies = !initValues.isInvisibleForEnemies;

			life = new LifeManaPreference(initValues.maxLife);
			armor = new ArmorPreference(initValues.armor);
			magicResistance = new SimplePreference(initValues.magicResistance);
			lifeRegen = new SimplePreference(initValues.lifeRegen);
			visibilityRange = new SimplePreference(initValues.visibilityRange);
			chanceToBeSeen = new SimplePreference(1f);
			hypothermia = new SimplePreference(0f);

			Statistics afterLevel = initValues.afterLvlBoost != null ? initValues.afterLvlBoost.ToStatistics() : new Statistics().Initialize();
			level = new Level(afterLevel, OnPreferenceChange, this);

			state = EntityState.Idle;
			lastState = EntityState.Idle;
			lastStateChangeTime = Time.time;
			InitTime = Time.time;

			InitVisuals(initValues);
			inited = true;
			QuadTreeFinder.Add(this);
			EntityManager.Register(this);
		}

		protected virtual void InitVisuals(EntityInitValues initValues)
		{
			entityVisual = this.AddComponentIfMissing<EntityVisual>().Initialize(this, initValues);
		}

		/// <summary>
		/// Runs after the controller has set the entity up; PostInitOnce runs only on the first call.
		/// </summary>
		public virtual void PostInitialize()
		{
			if (!postInitDone)
			{
				postInitDone = true;
				// An audio object under the entity plays for it once it is handed the entity.
				AudioEntity voice = audioEntity as AudioEntity;
				if (voice != null && voice.gameObject != gameObject)
					voice.SetTargetEntity(this);
				PostInitOnce();
			}
			if (DataPackageManager.instance != null && initValues != null && !string.IsNullOrEmpty(initValues.dataPackage))
			{
				EntityDataPackage pack = DataPackageManager.instance.TakeEntityPackage(initValues.dataPackage);
				if (pack != null)
					OnTakeEntityDataPackage(pack);
			}
			if (onPostInitialize != null)
				onPostInitialize();
			UpdateRendering();
		}

		/// <summary>
		/// Puts the entity into the area search, or takes it out while it is inactive.
		/// </summary>
		public void UpdateQTree(bool force)
		{
			if (Active || force)
				QuadTreeFinder.Add(this);
			else
				QuadTreeFinder.Remove(this);
		}

		protected virtual void PostInitOnce()
		{
		}

		protected virtual void OnTakeEntityDataPackage(EntityDataPackage pack)
		{
			if (pack.icon != null && forceAvatarTexture == null)
				Icon = pack.icon;
		}

		/// <summary>
		/// Returns the entity to its pool; it becomes inactive until spawned again.
		/// </summary>
		public virtual void Pop()
		{
			inited = false;
			postInitDone = false;
			QuadTreeFinder.Remove(this);
			Active = false;
		}

		public virtual void UpdateEntity(bool updateState)
		{
		}

		/// <summary>
		/// Name under which the art packages of this entity's skills are looked up.
		/// </summary>
		public virtual string SkillDataPackageName
		{
			get
			{
				if (initValues == null)
					return name;
				return string.IsNullOrEmpty(initValues.codeName) ? initValues.entityName : initValues.codeName;
			}
		}

		public EntityVisual EntityVisual
		{
			get { return entityVisual; }
		}

		/// <summary>
		/// Sinks the dead body into the ground once startAt seconds of death have passed; true while
		/// it sinks.
		/// </summary>
		public virtual bool DistributeBody(float startAt)
		{
			if (State != EntityState.Dead || Time.time - LastStateChangeTime < startAt)
				return false;
			Position += new Vector3(0, -0.5f * Time.deltaTime, 0);
			return true;
		}

		/// <summary>
		/// Adds a statistic to a value and to its per-level gain: a percent statistic scales both, a
		/// plain one adds to the value.
		/// </summary>
		protected virtual void UpdateByStatValOrPercentVal(Statistic stat, ref float value, ref float lvlUpVal, float factor = 1f)
		{
			if (stat == null)
				return;
			if (stat.GivesPercent)
			{
				value *= 1f + stat.Value * factor;
				lvlUpVal *= 1f + stat.Value * factor;
			}
			else
			{
				value += stat.Value * factor;
			}
		}

		public virtual void UpdateRendering()
		{
			if (onUpdateRendering != null)
				onUpdateRendering(this);
		}

		protected virtual void OnDestroy()
		{
			QuadTreeFinder.Remove(this);
			EntityManager.Unregister(this);
		}

		protected virtual void OnDrawGizmosSelected()
		{
		}

		/// <summary>
		/// An attacked unit calls to its help the allies that see it; on the game master each one's
		/// controller answers by its own rules. Units that call nobody override it.
		/// </summary>
		protected virtual void CallForHelp()
		{
			foreach (Entity ally in QuadTreeFinder.FindCircle(QuadTreePosition, HelpCallRange))
			{
				EntityMasterController master = ally.Controller as EntityMasterController;
				if (ally != this && master != null && ally.EntityTeam == EntityTeam && ally.IsAlive && ally.HasInVisibilityRange(this))
					master.AnswerHelpCall(IEntity);
			}
		}

		/// <summary>
		/// How far a call for help is heard at most: an ally answers only when it sees the caller.
		/// </summary>
		private const float HelpCallRange = 20f;

		/// <summary>
		/// A click on the entity selects it.
		/// </summary>
		public virtual void ReactOnClick(Vector3 pos)
		{
			if (SelectionManager.instance != null)
				SelectionManager.instance.Select(this);
			if (onCommand != null)
				onCommand(this);
		}

		#region State

		public virtual EntityState State
		{
			get { return state; }
			set
			{
				if (state == value)
					return;
				lastStateChangeTime = Time.time;
				FireOnEntityStateChange(state, value);
				UpdateAnimation(state, value);
				lastState = state;
				state = value;
			}
		}

		protected void FireOnEntityStateChange(EntityState before, EntityState after)
		{
			OnStateChange(before, after);
			if (onStateChanged != null)
				onStateChanged(before, after, this);
		}

		protected virtual void OnStateChange(EntityState before, EntityState after)
		{
		}

		protected virtual void UpdateAnimation(EntityState before, EntityState after)
		{
			if (animationController != null)
				animationController.SetState((byte)after, 1f);
		}

		public EntityState LastState { get { return lastState; } }

		public float LastStateChangeTime { get { return lastStateChangeTime; } }

		public virtual ExtendedState ExtendedState
		{
			get { return extendedState; }
			set { extendedState = value; }
		}

		public virtual bool InState(ExtendedState stateMask)
		{
			return (extendedState & stateMask) == stateMask;
		}

		public virtual void SetState(ExtendedState state, bool value)
		{
			if (value)
				extendedState |= state;
			else
				extendedState &= ~state;
		}

		public void SetTemporaryAnimationState(int stateId, float speed, float time)
		{
			if (animationController != null)
				animationController.SetTemporaryState(stateId, speed, time);
		}

		public void SetAnimationState(int stateId, float speed)
		{
			if (animationController != null)
				animationController.SetState(stateId, speed);
		}

		public void FireOnRespawn()
		{
			if (onRespawn != null)
				onRespawn(this);
		}

		public void FireOnDeath()
		{
			if (onDeath != null)
				onDeath(this);
		}

		/// <summary>
		/// Clears the damage taken, boosts and hitters, as after a respawn.
		/// </summary>
		public virtual void Reset()
		{
			if (life != null)
			{
				life.ClearBoosts();
				life.LostValue = 0;
			}
			if (armor != null) armor.ClearBoosts();
			if (magicResistance != null) magicResistance.ClearBoosts();
			if (lifeRegen != null) lifeRegen.ClearBoosts();
			if (visibilityRange != null) visibilityRange.ClearBoosts();
			if (chanceToBeSeen != null) chanceToBeSeen.ClearBoosts();
			if (hypothermia != null) hypothermia.ClearBoosts();
			nonEffectBoosts.Clear();
			LastHitter = null;
			LastHeroHitter = null;
			Killer = null;
			dyingProgress = 0;
		}

		#endregion

		#region Identity

		public Entity LocalEntity { get { return this; } }

		public IEntityControllable IEntity { get { return controller != null && controller.Entity != null ? controller.Entity : this; } }

		public IEntityController Controller { get { return controller; } }

		public int Id { get { return id; } }

		public Team EntityTeam { get { return team; } }

		public EType EntityType
		{
			get { return entityType; }
			set { entityType = value; }
		}

		public string EntityName
		{
			get { return entityName; }
			set { entityName = value; }
		}

		/// <summary>
		/// The name in the player's language from the init values; the entity name without them.
		/// </summary>
		public string LocalizedEntityName
		{
			get { return initValues != null ? initValues.LocalizedEntityName : entityName; }
		}

		public bool Inited { get { return inited; } }

		public Texture2D Icon
		{
			get { return icon; }
			set { icon = value; }
		}

		public IAudioEntity Audio { get { return audioEntity; } }

		public SkinType SkinType
		{
			get { return skinType; }
			set { skinType = value; }
		}

		public System.Random RandomGenerator
		{
			get { return randomGenerator; }
			set { randomGenerator = value; }
		}

		public virtual bool Active
		{
			get { return isActive; }
			set
			{
				isActive = value;
				if (gameObject.activeSelf != value)
					gameObject.SetActive(value);
			}
		}

		public bool IsAlive { get { return State != EntityState.Dead && Active; } }

		public virtual bool IsBuilding
		{
			get { return entityType == EType.Tower || entityType == EType.TOWER || entityType == EType.Base || entityType == EType.HealingTower || entityType == EType.BridgeSupport; }
		}

		public virtual bool IsMover { get { return false; } }

		public virtual bool IsForcedToMove { get { return false; } }

		public virtual bool IsSlidingOrFlying { get { return false; } }

		public override string ToString()
		{
			return (entityName ?? name) + "[" + id + "," + team + "]";
		}

		public bool Equals(IEntityControllable other)
		{
			return other != null && other.Id == Id;
		}

		public T Cast<T>() where T : class, IEntityControllable
		{
			var res = this as T;
			if (res == null)
				Debug.LogError("Error while casting an Entity Object!");
			return res;
		}

		#endregion

		#region Position

		public Transform Trans { get { return trans != null ? trans : (trans = transform); } }

		public virtual Vector3 Position
		{
			get { return Trans.position; }
			set { Trans.position = value; }
		}

		public Vector2 QuadTreePosition
		{
			get
			{
				Vector3 p = Position;
				return new Vector2(p.x, p.z);
			}
		}

		public virtual Vector3 FixedPosition
		{
			get { return Position; }
			set { Position = value; }
		}

		public Quaternion Rotation
		{
			get { return Trans.rotation; }
			set { Trans.rotation = value; }
		}

		public float Radius
		{
			get { return radius; }
			set { radius = value; }
		}

		public BoundingRect BoundingRectangle
		{
			get
			{
				Vector2 p = QuadTreePosition;
				return new BoundingRect(p.x - radius, p.y - radius, radius * 2, radius * 2);
			}
		}

		public Vector3 SpawnPoint
		{
			get { return spawnPoint; }
			set { spawnPoint = value; }
		}

		public Vector3 ShootOffset { get { return shootOffset; } }

		public Transform ShootOffsetTransform { get { return shootOffsetTransform; } }

		public Vector3 ShootStartPosition
		{
			get
			{
				if (shootOffsetTransform != null)
					return shootOffsetTransform.position;
				return Position + Rotation * shootOffset;
			}
		}

		public Transform HitTargetTransform { get { return hitTargetTransform != null ? hitTargetTransform : Trans; } }

		public bool HasInRange(Vector3 targetPoint, float range)
		{
			Vector3 d = targetPoint - Position;
			d.y = 0;
			return d.sqrMagnitude <= range * range;
		}

		/// <summary>
		/// Measured between the edges: both radii are added to the range.
		/// </summary>
		public bool HasInRange(IEntityControllable target, float range)
		{
			if (target == null)
				return false;
			float full = range + Radius + target.Radius;
			Vector3 d = target.Position - Position;
			d.y = 0;
			return d.sqrMagnitude <= full * full;
		}

		/// <summary>
		/// Within this entity's visibility range, as a drop checks its picker.
		/// </summary>
		public bool HasInRange(IEntityControllable target)
		{
			return HasInVisibilityRange(target);
		}

		public bool HasInVisibilityRange(IEntityControllable target, float margin = 0)
		{
			return HasInRange(target, VisibilityRange + margin);
		}

		public bool HasInLineOfSight(IEntityControllable target)
		{
			return target != null && HasInVisibilityRange(target);
		}

		/// <summary>
		/// Direction in which a point moving by moveV is pushed out of this entity's circle; zero
		/// when it does not touch it.
		/// </summary>
		public Vector2 GetIntersect2DPushDir(Vector2 pos, Vector3 moveV)
		{
			Vector2 next = pos + new Vector2(moveV.x, moveV.z);
			Vector2 away = next - QuadTreePosition;
			if (away.sqrMagnitude >= radius * radius)
				return Vector2.zero;
			if (away.sqrMagnitude < 0.0001f)
				return new Vector2(-moveV.z, moveV.x).normalized;
			return away.normalized;
		}

		#endregion

		#region Team

		[Obsolete("Use IsEnemy(Team)")]
		public Team TeamOfEnemy
		{
			get
			{
				if (team == Team.West) return Team.East;
				if (team == Team.East) return Team.West;
				return Team.None;
			}
		}

		/// <summary>
		/// Neutral units are enemies of both sides; units without a team are nobody's enemy.
		/// </summary>
		public bool IsEnemyTeam(Team defenderTeam)
		{
			if (team == Team.None || defenderTeam == Team.None)
				return false;
			return team != defenderTeam;
		}

		public bool IsEnemy(IEntityControllable defender)
		{
			return defender != null && IsEnemyTeam(defender.EntityTeam);
		}

		public virtual bool CanTargetEnemy(IEntityControllable defender)
		{
			return defender != null && IsEnemy(defender) && defender.IsAlive && defender.IsTargetableBy(this);
		}

		public virtual bool IsTargetable
		{
			get { return isTargetable && State != EntityState.Dead; }
			set { isTargetable = value; }
		}

		/// <summary>
		/// An enemy can only target what it sees.
		/// </summary>
		public virtual bool IsTargetableBy(IEntityControllable attacker)
		{
			if (!IsTargetable)
				return false;
			if (attacker == null || !attacker.IsEnemy(this))
				return true;
			return IsVisibleForEnemies && ChanceToBeSeen > 0f;
		}

		public Color TeamColor
		{
			get
			{
				switch (team)
				{
					case Team.West:
						return westColor;
					case Team.East:
						return eastColor;
					default:
						return noneColor;
				}
			}
		}

		#endregion

		#region Visibility and rendering

		public bool IsVisibleForEnemies
		{
			get { return isVisibleForEnemies; }
			set { isVisibleForEnemies = value; }
		}

		public bool IsVisible { get { return isVisible; } }

		public float VisibilityRange { get { return visibilityRange != null ? visibilityRange.FullValue : 0f; } }

		public float ChanceToBeSeen { get { return chanceToBeSeen != null ? Mathf.Clamp01(chanceToBeSeen.FullValue) : 1f; } }

		public bool IsHypothermic { get { return hypothermia != null && hypothermia.FullValue > 0; } }

		public MainRenderer MainRendererComponent
		{
			get { return mainRendererComponent; }
			set { mainRendererComponent = value; }
		}

		public Renderer MainRenderer
		{
			get { return mainRendererComponent != null ? mainRendererComponent.mainRenderer : null; }
		}

		public Renderer[] Renderers
		{
			get { return renderers; }
		}

		public MorphEffect CurrentMorphEffect { get { return currentMorphEffect; } }

		/// <summary>
		/// Shows the morph model in place of the entity's own renderers until UnMorph.
		/// </summary>
		public MorphEffect Morph(Transform morphPrefab, float expectedMorhTime)
		{
			UnMorph();
			currentMorphEffect = EffectManager.CreateMorph(morphPrefab, this, expectedMorhTime);
			if (mainRendererComponent != null)
				mainRendererComponent.HideAllRenderers();
			return currentMorphEffect;
		}

		public void UnMorph()
		{
			if (currentMorphEffect == null)
				return;
			EffectManager.ReleaseOrDestroyGameObject(currentMorphEffect.gameObject);
			currentMorphEffect = null;
			if (mainRendererComponent != null)
				mainRendererComponent.ShowAllRenderers();
		}

		#endregion

		#region Life

		public float Life { get { return life.FullValue; } }

		public float MaxLife { get { return life.MaxFullValue; } }

		public float MaxBaseLife { get { return life.MaxBaseValue; } }

		public float LostLife
		{
			get { return life.LostValue; }
			set { life.LostValue = value; }
		}

		public float LifeRegen { get { return lifeRegen.FullValue; } }

		public float LifeRegenBase { get { return lifeRegen.BaseValue; } }

		public List<EntityBoost> RegenBoosts { get { lifeRegen.BoostCheck(); return lifeRegen.Boosts; } }

		public List<EntityBoost> LifeBoosts { get { life.BoostCheck(); return life.Boosts; } }

		public List<EntityBoost> NonEffectBoosts { get { return nonEffectBoosts; } }

		public float Armor { get { return armor.FullValue; } }

		public float ArmorBase { get { return armor.BaseValue; } }

		public List<EntityBoost> ArmorBoosts { get { armor.BoostCheck(); return armor.Boosts; } }

		public float MagicResistance { get { return Mathf.Clamp01(magicResistance.FullValue); } }

		public float MagicResistanceBase { get { return magicResistance.BaseValue; } }

		public ISendableList<DamageRedirectInfo> DamageRedirectList { get { return damageRedirectList; } }

		/// <summary>
		/// Life still left in the shields that take this entity's damage.
		/// </summary>
		public float SimpleShieldSummaryLife
		{
			get
			{
				float sum = 0;
				for (byte i = 0; i < damageRedirectList.Count; i++)
				{
					DamageRedirectInfo info = damageRedirectList[i];
					if (info != null && info.target != null && info.target.IsAlive)
						sum += info.target.Life;
				}
				return sum;
			}
		}

		/// <summary>
		/// Damage after resistances: physical attacks are cut by armor, magic ones by magic
		/// resistance; both are fractions from 0 to 1.
		/// </summary>
		public virtual float CalculateHit(float dmg, IAttackerControllable attacker, Skill skill)
		{
			if (dmg <= 0)
				return 0;
			AttackPowerType type = attacker != null ? attacker.PowerType : AttackPowerType.Physical;
			float resist = type == AttackPowerType.Magic ? MagicResistance : Armor;
			return dmg * (1f - resist);
		}

		/// <summary>
		/// Takes the hit and returns the life actually lost. Dropping to zero life makes the entity
		/// dead and raises onDeath.
		/// </summary>
		public virtual float ReceiveHit(float dmg, IAttackerControllable attacker, Skill skill)
		{
			if (State == EntityState.Dead || !Inited)
				return 0;

			if (onBeforeRecieveHit != null)
				onBeforeRecieveHit(this, dmg, attacker, skill);

			float real = Mathf.Min(CalculateHit(dmg, attacker, skill), Life);
			if (attacker != null)
			{
				LastHitter = attacker;
				LastHitTime = Time.time;
				IHeroControllable hero = attacker as IHeroControllable;
				if (hero == null && attacker.LocalEntity != null)
					hero = attacker.LocalEntity as IHeroControllable;
				if (hero != null)
				{
					LastHeroHitter = hero;
					LastHeroHitTime = Time.time;
				}
			}
			life.LostValue = life.LostValue + real;

			if (onRecieveHit != null)
				onRecieveHit(this, real, attacker, skill);
			if (attacker != null && IsEnemy(attacker))
				CallForHelp();

			if (Life <= 0)
			{
				Killer = ComputeLastKiller();
				// Through the controller's entity, so that online the sender passes the death on.
				(controller != null ? controller.Entity : this).State = EntityState.Dead;
				FireOnDeath();
			}
			return real;
		}

		public virtual float ReceiveSupport(float heal, IAttackerControllable supporter, Skill skill)
		{
			if (State == EntityState.Dead || heal <= 0)
				return 0;
			float real = Mathf.Min(heal, life.LostValue);
			life.LostValue = life.LostValue - real;
			if (onRecieveSupport != null)
				onRecieveSupport(this, real, supporter, skill);
			return real;
		}

		public IAttackerControllable LastHitter { get; set; }

		public float LastHitTime { get; set; }

		public IHeroControllable LastHeroHitter { get; set; }

		public float LastHeroHitTime { get; set; }

		public IAttackerControllable Killer { get; set; }

		/// <summary>
		/// A hero that hit within the last 10 seconds is credited with the kill before whatever
		/// dealt the last blow.
		/// </summary>
		public IAttackerControllable ComputeLastKiller()
		{
			if (LastHeroHitter != null && Time.time - LastHeroHitTime <= 10f)
				return LastHeroHitter;
			return LastHitter;
		}

		public virtual float RespawnInterval
		{
			get { return respawnInterval; }
			set { respawnInterval = value; }
		}

		#endregion

		#region Level and rewards

		public int Lvl { get { return level != null ? level.Lvl : 0; } }

		public virtual int Exp
		{
			get { return level != null ? level.Exp : 0; }
			set { if (level != null) level.Exp = value; }
		}

		public int NextLevelExp { get { return level != null ? level.NextLvlExp : 0; } }

		/// <summary>
		/// Share of the way from the current level to the next, from 0 to 1.
		/// </summary>
		public float ExpProgress
		{
			get
			{
				if (level == null)
					return 0;
				int span = level.NextLvlExp - level.PrevLvlExp;
				if (span <= 0)
					return 1f;
				return Mathf.Clamp01((float)(level.Exp - level.PrevLvlExp) / span);
			}
		}

		public void AddOnLevelUpDelegate(Level.OnLevelUp onLevelUp)
		{
			if (level != null)
				level.AddOnLevelUpDelegate(onLevelUp);
		}

		public void RemoveOnLevelUpDelegate(Level.OnLevelUp onLevelUp)
		{
			if (level != null)
				level.RemoveOnLevelUpDelegate(onLevelUp);
		}

		/// <summary>
		/// Base amount plus a per-level amount for this entity's level.
		/// </summary>
		public virtual int GetGivenExp(RewardKillState rewardState)
		{
			if (initValues == null || initValues.expValues == null)
				return 0;
			ExpInitValues e = initValues.expValues;
			switch (rewardState)
			{
				case RewardKillState.Kill:
					return e.expForBaseLvlKill + e.expPerLvlKill * Lvl;
				case RewardKillState.Assist:
					return e.expForBaseLvlAssist + e.expPerLvlAssist * Lvl;
				default:
					return e.expForBaseLvlAllTeam + e.expPerLvlAllTeam * Lvl;
			}
		}

		public virtual float GetGivenGold(RewardKillState rewardState)
		{
			if (initValues == null || initValues.goldValues == null)
				return 0;
			GoldInitValues g = initValues.goldValues;
			switch (rewardState)
			{
				case RewardKillState.Kill:
					return g.goldForBaseLvlKill + g.goldPerLvlKill * Lvl;
				case RewardKillState.Assist:
					return g.goldForBaseLvlAssist + g.goldPerLvlAssist * Lvl;
				default:
					return g.goldForBaseLvlAllTeam + g.goldPerLvlAllTeam * Lvl;
			}
		}

		/// <summary>
		/// A level change adds the level's stat increments to the base values.
		/// </summary>
		protected virtual void OnPreferenceChange(Statistics boost)
		{
			life.MaxBaseValue += boost.GetStatistic(StatisticType.Health).Value;
			armor.BaseValue += boost.GetStatistic(StatisticType.Armor).Value;
			magicResistance.BaseValue += boost.GetStatistic(StatisticType.MagicResist).Value;
			lifeRegen.BaseValue += boost.GetStatistic(StatisticType.HealthRegen).Value;
			visibilityRange.BaseValue += boost.GetStatistic(StatisticType.VisibilityRange).Value;
			chanceToBeSeen.BaseValue += boost.GetStatistic(StatisticType.ChanceToBeSeen).Value;
		}

		#endregion

		#region Boosts

		public virtual void OnBoostRecieve(EntityBoost boost)
		{
			switch (boost.type)
			{
				case BoostType.Life:
				case BoostType.HPChange:
					life.AddBoost(boost);
					break;
				case BoostType.LifeRegen:
					lifeRegen.AddBoost(boost);
					break;
				case BoostType.Armor:
					armor.AddBoost(boost);
					break;
				case BoostType.MagicResist:
					magicResistance.AddBoost(boost);
					break;
				case BoostType.ChanceToBeSeen:
					chanceToBeSeen.AddBoost(boost);
					break;
				case BoostType.Hypothermia:
					hypothermia.AddBoost(boost);
					break;
				case BoostType.None:
					nonEffectBoosts.Add(boost);
					break;
			}
			if (onBoostReceive != null)
				onBoostReceive(this, boost);
		}

		public virtual void OnBoostRemove(EntityBoost boost)
		{
			switch (boost.type)
			{
				case BoostType.Life:
				case BoostType.HPChange:
					life.RemoveBoost(boost);
					break;
				case BoostType.LifeRegen:
					lifeRegen.RemoveBoost(boost);
					break;
				case BoostType.Armor:
					armor.RemoveBoost(boost);
					break;
				case BoostType.MagicResist:
					magicResistance.RemoveBoost(boost);
					break;
				case BoostType.ChanceToBeSeen:
					chanceToBeSeen.RemoveBoost(boost);
					break;
				case BoostType.Hypothermia:
					hypothermia.RemoveBoost(boost);
					break;
				case BoostType.None:
					nonEffectBoosts.Remove(boost);
					break;
			}
			if (onBoostRemove != null)
				onBoostRemove(this, boost);
		}

		public virtual IEnumerable<EntityBoost> AllCollectedBoosts
		{
			get
			{
				return LifeBoosts.Concat(RegenBoosts).Concat(ArmorBoosts)
					.Concat(magicResistance.Boosts).Concat(chanceToBeSeen.Boosts)
					.Concat(hypothermia.Boosts).Concat(nonEffectBoosts);
			}
		}

		#endregion
	}
}
