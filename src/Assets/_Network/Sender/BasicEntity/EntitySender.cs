/*
 * Wraps a locally owned Entity so game code changes it through this object, which forwards each
 * read or call to the entity and, for networked properties, also records the new value under its
 * EntityProperty byte code. Recorded values wait in a reliable and an unreliable table until
 * UpdateEntity or UpdateSender runs. UpdateModified first folds in pending damage-redirect
 * changes, then SendParameters gives each non-empty table to NetworkManager when that kind of
 * packet is being prepared. GetAllProperties instead writes a full snapshot of the entity. The
 * constructor queues the initial properties, so the entity must already be set up when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Controller.Dispatcher;
using Assets._Debug;
using Assets._Network.Codes;
using Assets._Network.Tools;
using ExitGames.Client.Photon;
using QTree;
using UnityEngine;
using Random = System.Random;

namespace Assets._Network.Sender.BasicEntity
{
	/// <summary>
	/// Abstract base for per-type senders; subclasses extend GetAllProperties and UpdateModified
	/// and queue their own values through OnPropertyChanged.
	/// </summary>
	public abstract class EntitySender : IEntityControllable
	{
		/// <summary>
		/// The wrapped entity: every getter reads from it and every setter writes to it, so the
		/// sender keeps no game state of its own beyond the queued network values.
		/// </summary>
		protected Entity entity;

		/// <summary>
		/// Pending unreliable values keyed by property byte code; OnPropertyChanged never leaves a
		/// key here while the same key is in modifiedReliable.
		/// </summary>
		private Hashtable modified;
		/// <summary>
		/// Pending reliable values; once a key is here, later unreliable changes to that key are
		/// written here too.
		/// </summary>
		private Hashtable modifiedReliable;
		/// <summary>
		/// Actions queued by SendAction, keyed 0, 1, 2 and so on in insertion order; the Actions
		/// entry in modifiedReliable points at this same dictionary object.
		/// </summary>
		private Dictionary<byte,object> actionsToSend;

		private float lastSendTime;
		private float lastSendPositionTime;
		protected float sendInterval;

		/// <summary>
		/// Wraps the entity's damage-redirect list; UpdateModified queues its modified collection,
		/// and DamageRedirectList exposes this wrapper rather than the entity's list.
		/// </summary>
		protected Assets._Network.Tools.ListSender<DamageRedirectInfo> damageRedirectList;

		/// <summary>
		/// Subscriptions are stored on the wrapped entity's event, not on the sender.
		/// </summary>
		public event Action<IEntityControllable> onDeath
		{
			add { this.entity.onDeath += value; }
			remove { this.entity.onDeath -= value; }
		}
		
		/// <summary>
		/// Should be call after entity's owned by client
		/// and all needed data is full inited ( for each override of EntityData )
		/// </summary>
		protected EntitySender(Entity entity, float sendInterval = 0.3f)
		{
			// With a null entity the constructor logs and returns at once, leaving entity and all
			// three tables null.
			if (entity == null)
			{
				Debug.LogError("Empty Entity !!");
				return;
			}
			this.entity = entity;

			modifiedReliable = new Hashtable();
			modified = new Hashtable();
			actionsToSend = new Dictionary<byte, object>();
            


			this.sendInterval = sendInterval;

			// The cast gives null if the entity's list is not a SendableList; that is logged and
			// the wrapper is still built around the null.
			var sl = entity.DamageRedirectList as SendableList<DamageRedirectInfo>;
			if (sl == null)
			{
				Debug.LogError("DamageRedirectList is null");
			}
			damageRedirectList = new ListSender<DamageRedirectInfo>(sl);


			// All initial values are queued reliable, so the first reliable packet carries
			// identity, activity, team, type, skin, name, position as FixedPosition, rotation,
			// experience and a position ID.
			OnPropertyChanged(EntityProperty.NewEntity, true, true);
			OnPropertyChanged(EntityProperty.Active, true, true);
			OnPropertyChanged(EntityProperty.Team, EntityTeam, true);
			OnPropertyChanged(EntityProperty.EntityType, EntityType, true);
			OnPropertyChanged(EntityProperty.SkinType, SkinType, true);
			OnPropertyChanged(EntityProperty.Name, EntityName, true);
			OnPropertyChanged(EntityProperty.FixedPosition, Position, true);
			OnPropertyChanged(EntityProperty.Rotation, Rotation, true);
			OnPropertyChanged(EntityProperty.Experience, Exp, true);
			OnPropertyChanged(EntityProperty.PositionID, SyncTools.GeneratePositionID(Id, Position), true);
		}

		/// <summary>
		/// Reliable wins per key: a reliable call stores the value there and drops any unreliable
		/// copy, and an unreliable call for a key already in the reliable table overwrites that
		/// reliable value instead. Example: the Position setter queues Position unreliable; a State
		/// change then re-queues Position reliable, moving it into modifiedReliable; later Position
		/// moves update that reliable entry.
		/// </summary>
		protected void OnPropertyChanged(EntityProperty property, object value, bool reliable = false)
		{
			if (reliable)
			{
				modifiedReliable[(byte) property] = value;
				if (modified.ContainsKey((byte) property))
					modified.Remove((byte) property);
			}
			else 
				if (modifiedReliable.ContainsKey((byte) property))
			{
				modifiedReliable[(byte) property] = value;
				if (modified.ContainsKey((byte) property))
					modified.Remove((byte) property);
			}
			else
			{
				modified[(byte) property] = value;
			}
		}

		/// <summary>
		/// The key is the count before insertion, so two actions get keys 0 and 1; Actions is
		/// re-queued with the dictionary reference, so the queued entry reflects every action added
		/// so far.
		/// </summary>
		private void OnActionPerformed(Hashtable data)
		{
			actionsToSend.Add((byte)actionsToSend.Count, data);
			OnPropertyChanged(EntityProperty.Actions, actionsToSend, true);
		}

		public virtual void PostInitialize()
		{
			entity.PostInitialize();
		}

		/// <summary>
		/// Writes the complete current state rather than pending changes and leaves the pending
		/// tables untouched; LastHitter is written only when set, and the damage-redirect entry is
		/// the list's internal dictionary.
		/// </summary>
		public virtual void GetAllProperties(Hashtable toSendHashtable)
		{
			toSendHashtable[(byte) EntityProperty.ID] = entity.Id;
			toSendHashtable[(byte)EntityProperty.NewEntity] = true;
			toSendHashtable[(byte)EntityProperty.Active] = entity.isActive;
			toSendHashtable[(byte)EntityProperty.Team] = entity.EntityTeam;
			toSendHashtable[(byte)EntityProperty.EntityType] = entity.EntityType;
			toSendHashtable[(byte)EntityProperty.SkinType] = entity.SkinType;
			toSendHashtable[(byte)EntityProperty.Name] = entity.EntityName;
			toSendHashtable[(byte)EntityProperty.FixedPosition] = entity.Position;
			toSendHashtable[(byte)EntityProperty.Experience] = entity.Exp;
			toSendHashtable[(byte)EntityProperty.Position] = entity.Position;
			toSendHashtable[(byte)EntityProperty.State] = entity.State;
			toSendHashtable[(byte)EntityProperty.ExtendedState] = entity.ExtendedState;
			toSendHashtable[(byte)EntityProperty.VisibleForEnemies] = entity.IsVisibleForEnemies;
			toSendHashtable[(byte)EntityProperty.IsTargetable] = entity.isTargetable;

			if (entity.LastHitter != null)
			{
				toSendHashtable[(byte)EntityProperty.LastHitter] = entity.LastHitter.Id;
			}
			toSendHashtable[(byte)EntityProperty.LostLife] = entity.LostLife;
			toSendHashtable[(byte)EntityProperty.PositionID] = SyncTools.GeneratePositionID(entity.Id, entity.Position);
			toSendHashtable[(byte)EntityProperty.DamageRedirectList] = DamageRedirectList.InternalDictionary;
		}

		#region Position, rotation, state operation

		public virtual Vector3 Position
		{
			get { return entity.Position; }
			set
			{
				// Exact per-component comparison, so any difference is queued and an identical
				// value queues nothing; Position and the current State go unreliable unless those
				// keys are already pending reliable.
				if (entity.Position.x != value.x || entity.Position.y != value.y || entity.Position.z != value.z)
				{
					OnPropertyChanged(EntityProperty.Position, value, false);
					OnPropertyChanged(EntityProperty.State, State, false);
					entity.Position = value;
				}
			}
		}

		public virtual Vector2 QuadTreePosition
		{
			get { return entity.QuadTreePosition; }
		}

		/// <summary>
		/// Reading returns the ordinary Position; writing queues FixedPosition reliably and sets
		/// the entity's FixedPosition.
		/// </summary>
		public Vector3 FixedPosition
		{
			get { return Position; }
			set
			{
				OnPropertyChanged(EntityProperty.FixedPosition, value, true);
				entity.FixedPosition = value;
			}
		}


		public virtual EntityState State
		{
			get { return entity.State; }
			set
			{
				// An equal state returns without queuing; a change queues the state and the
				// current position reliably, which also moves any pending unreliable Position into
				// the reliable table.
				if (entity.State == value)
					return;
				OnPropertyChanged(EntityProperty.State, value, true);
				OnPropertyChanged(EntityProperty.Position, Position, true);
				entity.State = value;
			}
		}
		public virtual ExtendedState ExtendedState
		{
			get { return entity.ExtendedState; }
			set
			{
				if (entity.ExtendedState == value)
					return;
				OnPropertyChanged(EntityProperty.ExtendedState, value, true);
				entity.ExtendedState = value;
			}
		}

		public virtual bool InState(ExtendedState stateMask)
		{
			return entity.InState(stateMask);
		}

		/// <summary>
		/// Goes straight to the entity, so unlike the ExtendedState setter nothing is queued here.
		/// </summary>
		public virtual void SetState(ExtendedState state, bool value)
		{
			entity.SetState(state, value);
		}

		public EntityState LastState
		{
			get { return entity.LastState; }
		}


		public float LastStateChangeTime
		{
			get { return entity.LastStateChangeTime; }
		}

		#endregion
		#region IEntity standart implementation

		public Entity LocalEntity
		{
			get { return entity; }
		}

		public IEntityControllable IEntity
		{
			get { return this; }
		}

		public bool IsAlive
		{
			get { return entity.IsAlive; }
		}

		public bool IsBuilding
		{
			get { return entity.IsBuilding; }
		}

		public bool IsMover
		{
			get { return entity.IsMover; }
		}

		public bool IsForcedToMove
		{
			get { return entity.IsForcedToMove; }
		}

		public bool IsSlidingOrFlying
		{
			get { return entity.IsSlidingOrFlying; }
		}

		public Team EntityTeam
		{
			get { return entity.EntityTeam; }
		}

		public EType EntityType
		{
			get { return entity.EntityType; }
			set { entity.EntityType = value; }
		}

		public string EntityName
		{
			get { return entity.EntityName; }
			set
			{
				// No equality check: every assignment queues Name reliably, even with an unchanged
				// value.
				entity.EntityName = value;
				OnPropertyChanged(EntityProperty.Name, value, true);
			}
		}

		public float Life
		{
			get { return entity.Life; }
		}

		public float MaxLife
		{
			get { return entity.MaxLife; }
		}

		public float MaxBaseLife
		{
			get { return entity.MaxBaseLife; }
		}

		public Transform Trans
		{
			get { return entity.Trans; }

		}

		public int Id { get { return entity.Id; } }
		#endregion

		#region Local methods

		/// <summary>
		/// The entity update runs first, then the sender, so damage-redirect changes made during
		/// this update are picked up in the same call.
		/// </summary>
		public virtual void UpdateEntity(bool updateState)
		{
			entity.UpdateEntity(updateState);
			UpdateSender();
		}

		public void UpdateSender()
		{
			// Nothing is gathered or sent until the entity reports Inited, and only when
			// NetworkManager is preparing a reliable or an unreliable packet.
			if (!Inited)
				return;
			if (NetworkManager.instance.ShouldPrepareReliablePacket || NetworkManager.instance.ShouldPrepareUnreliablePacket)
			{
				UpdateModified();
				SendParameters();
			}
		}

		public void SendParameters()
		{
			// Each table goes only into its own kind of packet; the reliable table is followed by
			// ResetReliableModified, which does nothing in this class, while the unreliable table
			// is handed over with no reset call.
			if (modifiedReliable.Count != 0)
			{
				if (NetworkManager.instance.ShouldPrepareReliablePacket)
				{
					NetworkManager.instance.AddPropertiesToPacket(entity.Id, modifiedReliable, true);
					ResetReliableModified();
				}
			}
			if (modified.Count != 0)
			{
				if(NetworkManager.instance.ShouldPrepareUnreliablePacket)
					NetworkManager.instance.AddPropertiesToPacket(entity.Id, modified, isReliable: false);
			}
			
		}

		protected virtual void UpdateModified()
		{
			// The wrapper's modified collection is queued reliably only when it has entries;
			// subclasses override to add their own pending data.
			if (damageRedirectList.modified.Count > 0)
			{
				OnPropertyChanged(EntityProperty.DamageRedirectList, damageRedirectList.modified, true);
			}
		}

		protected virtual void ResetReliableModified()
		{

		}

		#endregion

		

		#region IEntity One-sender features


		public IEntityController Controller
		{
			get { return entity.Controller; }
		}



		public float LostLife
		{
			get { return entity.LostLife; }
			set
			{
				// Exact float equality skips queuing; any change goes out unreliable.
				if (value == entity.LostLife)
					return;
				OnPropertyChanged(EntityProperty.LostLife, value, false);
				entity.LostLife = value;
			}
		}

		public float LifeRegen
		{
			get { return entity.LifeRegen; }
		}

		public float LifeRegenBase
		{
			get { return entity.LifeRegenBase; }
		}

		public Random RandomGenerator
		{
			get { return entity.RandomGenerator; }
		}


		public List<EntityBoost> RegenBoosts
		{
			get { return entity.RegenBoosts; }
		}

		public List<EntityBoost> NonEffectBoosts
		{
			get { return entity.NonEffectBoosts; }
		}

		public List<EntityBoost> LifeBoosts
		{
			get { return entity.LifeBoosts; }
		}

		public IEnumerable<EntityBoost> AllCollectedBoosts
		{
			get { return entity.AllCollectedBoosts; }
		}

		public float Armor
		{
			get { return entity.Armor; }
		}

		public float ArmorBase
		{
			get { return entity.ArmorBase; }
		}

		public List<EntityBoost> ArmorBoosts
		{
			get { return entity.ArmorBoosts; }
		}

		public float MagicResistance
		{
			get { return entity.MagicResistance; }
		}

		public float MagicResistanceBase
		{
			get { return entity.MagicResistanceBase; }
		}


		public float VisibilityRange
		{
			get { return entity.VisibilityRange; }
		}

		public bool IsVisibleForEnemies
		{
			get { return entity.IsVisibleForEnemies; }
			set
			{
				OnPropertyChanged(EntityProperty.VisibleForEnemies, value, true);
				entity.IsVisibleForEnemies = value;
			}
		}

		public float Radius
		{
			get
			{
				return entity.Radius;
			}
			set
			{
				entity.Radius = value;
			}
		}

		public Quaternion Rotation
		{
			get
			{
				return entity.Rotation;
			}
			set
			{
				entity.Rotation = value;
			}
		}

		public Vector3 ShootOffset
		{
			get { return entity.ShootOffset; }
		}

		public Transform ShootOffsetTransform
		{
			get { return entity.ShootOffsetTransform; }
		}

		public Vector3 ShootStartPosition
		{
			get { return entity.ShootStartPosition; }
		}

		public Transform HitTargetTransform
		{
			get { return entity.HitTargetTransform; }
		}

		public bool Inited
		{
			get { return entity.Inited; }
		}

		public Texture2D Icon
		{
			get { return entity.Icon; }
			set { entity.Icon = value; }
		}

		public IAudioEntity Audio
		{
			get { return entity.Audio; }
		}

		public IAttackerControllable LastHitter
		{
			get { return entity.LastHitter; }
			set
			{
				// Sends the hitter's id, or -1 when cleared, unreliably; Killer uses the same id
				// scheme but queues reliably.
				OnPropertyChanged(EntityProperty.LastHitter, (value != null) ? value.Id : -1);
				entity.LastHitter = value;
			}
		}

		public float LastHitTime
		{
			get { return entity.LastHitTime; }
			set
			{
				entity.LastHitTime = value;
			}
		}

		public IHeroControllable LastHeroHitter
		{
			get { return entity.LastHeroHitter; }
			set
			{
				OnPropertyChanged(EntityProperty.LastHeroHitter, (value != null) ? value.Id : -1);
				entity.LastHeroHitter = value;
			}
		}

		public float LastHeroHitTime
		{
			get { return entity.LastHeroHitTime; }
			set
			{
				entity.LastHeroHitTime = value;
			}
		}

		public IAttackerControllable ComputeLastKiller()
		{
			return entity.ComputeLastKiller();
		}

		[Obsolete("Use IsEnemy(Team)")]
		public Team TeamOfEnemy
		{
			get { return entity.TeamOfEnemy; }
		}

		public bool IsEnemyTeam(Team defenderTeam)
		{
			return entity.IsEnemyTeam(defenderTeam);
		}

		public bool IsEnemy(IEntityControllable defender)
		{
			return entity.IsEnemy(defender);
		}


		public bool CanTargetEnemy(IEntityControllable defender)
		{
			return entity.CanTargetEnemy(defender);
		}


		public bool IsTargetable
		{
			get { return entity.IsTargetable; }
			set
			{
				OnPropertyChanged(EntityProperty.IsTargetable, value, true);
				entity.IsTargetable = value;
			}
		}

		public bool IsTargetableBy(IEntityControllable attacker)
		{
			return entity.IsTargetableBy(attacker);
		}


		public bool Active
		{
			get { return entity.Active; }
			set
			{
				OnPropertyChanged(EntityProperty.Active, value, true);
				entity.Active = value;
			}
		}

		public int Lvl
		{
			get { return entity.Lvl; }
		}

		public int Exp
		{
			get { return entity.Exp; }
			set
			{
				OnPropertyChanged(EntityProperty.Experience, value, true);
				entity.Exp = value; 
			}
		}

		public float ExpProgress
		{
			get { return entity.ExpProgress; }
		}

		public int NextLevelExp
		{
			get { return entity.NextLevelExp; }
		}

		public virtual float ReceiveHit(float dmg, IAttackerControllable attacker, Skill skill)
		{
			// The entity applies the hit and updates LostLife; the resulting LostLife, not the
			// damage, is queued, unreliably.
			var res = entity.ReceiveHit(dmg, attacker, skill);
			OnPropertyChanged(EntityProperty.LostLife, entity.LostLife, false);
			return res;
		}

		public float ReceiveSupport(float heal, IAttackerControllable supporter, Skill skill)
		{
			heal = entity.ReceiveSupport(heal, supporter, skill);
			OnPropertyChanged(EntityProperty.LostLife, entity.LostLife, false);
			return heal;
		}

		public BoundingRect BoundingRectangle
		{
			get { return entity.BoundingRectangle; }
		}

		public Vector3 SpawnPoint
		{
			get { return entity.SpawnPoint; }
			set { entity.SpawnPoint = value; }
		}

		public SkinType SkinType
		{
			get { return entity.SkinType; }
			set
			{
				// Uses the default unreliable flag, but the constructor queued SkinType reliably,
				// so while that key is pending the write lands in the reliable table.
				OnPropertyChanged(EntityProperty.SkinType, value);
				entity.SkinType = value; 
			}
		}

		public virtual float RespawnInterval
		{
			get { return entity.RespawnInterval; }
			set
			{
				// Writes the entity's respawnInterval field directly and queues nothing.
				entity.respawnInterval = value;
			}
		}


		public IAttackerControllable Killer
		{
			get { return entity.Killer; }
			set
			{
				entity.Killer = value;
				OnPropertyChanged(EntityProperty.Killer, value != null ? value.Id : -1, true);
			}
		}

		public void OnBoostRecieve(EntityBoost boost)
		{
			entity.OnBoostRecieve(boost);
		}

		public void OnBoostRemove(EntityBoost boost)
		{
			entity.OnBoostRemove(boost);
		}

		public Renderer MainRenderer
		{
			get { return entity.MainRenderer; }
		}


		public override string ToString()
		{
			return entity.ToString();
		}

		public void Reset()
		{
			entity.Reset();
		}

		public bool Equals(IEntityControllable other)
		{
			return entity.Equals(other);
		}

		public bool HasInVisibilityRange(IEntityControllable target, float margin = 0)
		{
			return entity.HasInVisibilityRange(target, margin);
		}

		public T Cast<T>() where T : class, IEntityControllable
		{
			// Casts the wrapped entity, not this sender; on failure it logs and returns null.
			var res = entity as T;
			if (res == null)
				Debug.LogError("Error while casting an Entity Object!");
			return res;
		}

		public Vector2 GetIntersect2DPushDir(Vector2 pos, Vector3 moveV)
		{
			return entity.GetIntersect2DPushDir(pos, moveV);
		}

		public float ChanceToBeSeen
		{
			get { return entity.ChanceToBeSeen; }
		}

		public bool IsVisible
		{
			get { return entity.IsVisible;  }
		}

		public bool IsHypothermic
		{
			get { return entity.IsHypothermic; }
		}

		public bool HasInRange(Vector3 targetPoint, float range)
		{
			return entity.HasInRange(targetPoint, range);
		}

		public bool HasInRange(IEntityControllable target, float range)
		{
			return entity.HasInRange(target, range);
		}

		public bool HasInLineOfSight(IEntityControllable target)
		{
			return entity.HasInLineOfSight(target);
		}

		public MorphEffect Morph(Transform morphPrefab, float expectedMorhTime)
		{
			return entity.Morph(morphPrefab, expectedMorhTime);
		}

		public void UnMorph()
		{
			entity.UnMorph();
		}

		public MorphEffect CurrentMorphEffect
		{
			get { return entity.CurrentMorphEffect; }
		}

		

		#region Special commands

		
		protected void SetSkillData(SkillParams param, Hashtable data)
		{
			// Copies only the parameters that are set: a null param writes nothing, null target
			// and points are skipped, and positions equal to Vector3.zero are left out, so a
			// position exactly at the origin is not written.
			if (param == null)
				return;
			if(param.targetEntity != null)
				data[(byte)ActionProperty.AttackTarget] = param.targetEntity.Id;

			if(param.targetPosition != Vector3.zero)
				data[(byte)ActionProperty.Position] = param.targetPosition;

			if(param.startPosition != Vector3.zero)
				data[(byte)ActionProperty.StartPosition] = param.startPosition;
			if(param.endPosition != Vector3.zero)
				data[(byte)ActionProperty.EndPosition] = param.endPosition;
			if (param.points != null)
				data[(byte)ActionProperty.CurvePoints] = param.points; 

		}

		protected void SendAction(Hashtable data)
		{
			// After queuing the action, draws a new random int, reseeds the entity's generator
			// with it and queues that seed reliably, so the seed sent is the one the generator
			// uses from here on.
			OnActionPerformed(data);
			// Unity's integer Range excludes the upper bound, so int.MaxValue itself is never
			// drawn.
			int a = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			LocalEntity.RandomGenerator = new Random(a);
			OnPropertyChanged(EntityProperty.Seed, a, true);
		}

		public void SetTemporaryAnimationState(int stateId, float speed, float time)
		{
			entity.SetTemporaryAnimationState(stateId, speed, time);
		}

		public void SetAnimationState(int stateId, float speed)
		{
			entity.SetAnimationState(stateId, speed);
		}

		public float GetGivenGold(RewardKillState rewardState)
		{
			return entity.GetGivenGold(rewardState);
		}

		public int GetGivenExp(RewardKillState rewardState)
		{
			return entity.GetGivenExp(rewardState);
		}

		public void FireOnDeath()
		{
			entity.FireOnDeath();
		}

		public float CalculateHit(float dmg, IAttackerControllable attacker, Skill skill)
		{
			return entity.CalculateHit(dmg, attacker, skill);
		}

		public ISendableList<DamageRedirectInfo> DamageRedirectList
		{
			get { return damageRedirectList; }
		}

		public float SimpleShieldSummaryLife
		{
			get { return entity.SimpleShieldSummaryLife; }
		}

		#endregion

		#endregion
	}
}
