/*
 * Base contract for every unit: position and state, life and defences with their boost lists, team
 * and targeting rules, experience, incoming damage and healing, visibility, morphing, animation,
 * and rewards on death. Each unit interface declared alongside it extends it, either directly or
 * through IAttackerControllable.
 */
using System;
using System.Collections.Generic;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using Assets._Network.Tools;
using QTree;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
	/// <summary>
	/// What every unit offers to controllers, skills and the GUI. Implemented by the entity itself
	/// and by the network senders that wrap it.
	/// </summary>
	public interface IEntityControllable
	{
		/// <summary>
		/// Outside an implementation, callers can only add or remove handlers on this event.
		/// </summary>
		event Action<IEntityControllable> onDeath;

		void PostInitialize();

		Vector3 Position { get; set; }
		Vector2 QuadTreePosition { get; }
		Vector3 FixedPosition { get; set; }
		/// <summary>
		/// Callers may set State, but LastState and LastStateChangeTime are read-only through this
		/// interface.
		/// </summary>
		EntityState State { get; set; }
		ExtendedState ExtendedState { get; set; }
		/// <summary>
		/// InState takes a mask of ExtendedState flags, which can be combined because that enum is
		/// a Flags set.
		/// </summary>
		bool InState(ExtendedState stateMask);
		void SetState(ExtendedState state, bool value);
		EntityState LastState { get; }
		float LastStateChangeTime { get; }

		Entity LocalEntity { get; }
		IEntityControllable IEntity { get; }
		bool IsAlive { get; }
		bool IsBuilding { get; }
		bool IsMover { get; }
		bool IsForcedToMove { get; }
		bool IsSlidingOrFlying { get; }
		Team EntityTeam { get; }
		EType EntityType { get; set; }
		string EntityName { get; set; }
		float Life { get; }
		float MaxLife { get; }
		float MaxBaseLife { get; }
		Transform Trans { get; }
		int Id { get; }

		void UpdateEntity(bool updateState);
		IEntityController Controller { get; }

		float LostLife { get; set; }
		float LifeRegen { get; }
		float LifeRegenBase { get; }
		/// <summary>
		/// The name is fully qualified because both System and UnityEngine are imported and both
		/// define Random, so the plain name would be ambiguous.
		/// </summary>
		System.Random RandomGenerator { get; }
		List<EntityBoost> RegenBoosts { get; }
		List<EntityBoost> NonEffectBoosts { get; }
		List<EntityBoost> LifeBoosts { get; }
		/// <summary>
		/// Boosts are kept in separate lists by what they change, and this exposes the collected
		/// ones only as a sequence.
		/// </summary>
		IEnumerable<EntityBoost> AllCollectedBoosts { get; }
		float Armor { get; }
		float ArmorBase { get; }
		List<EntityBoost> ArmorBoosts { get; }
		float MagicResistance { get; }
		float MagicResistanceBase { get; }
		float VisibilityRange { get; }
		bool IsVisibleForEnemies { get; set; }
		float Radius { get; set; }
		Quaternion Rotation { get; set; }
		Vector3 ShootOffset { get; }
		Transform ShootOffsetTransform { get; }
		Vector3 ShootStartPosition { get; }
		Transform HitTargetTransform { get; }
		bool Inited { get; }
		Texture2D Icon { get; set; }
		IAudioEntity Audio { get; }

		/// <summary>
		/// Two hit records are kept, each with its own time: the last attacker of any kind and the
		/// last hero.
		/// </summary>
		IAttackerControllable LastHitter { get; set; }
		float LastHitTime { get; set; }
		IHeroControllable LastHeroHitter { get; set; }
		float LastHeroHitTime { get; set; }
		IAttackerControllable ComputeLastKiller();
		/// <summary>
		/// Any use of this compiles with an obsolete warning; team checks go through IsEnemyTeam
		/// and IsEnemy.
		/// </summary>
		[Obsolete("Use IsEnemy(Team)")]
		Team TeamOfEnemy { get; }
		bool IsEnemyTeam(Team defenderTeam);
		bool IsEnemy(IEntityControllable defender);
		bool CanTargetEnemy(IEntityControllable defender);
		bool IsTargetable { get; set; }
		bool IsTargetableBy(IEntityControllable attacker);
		bool Active { get; set; }

		int Lvl { get; }
		int Exp { get; set; }
		float ExpProgress { get; }
		int NextLevelExp { get; }

		float ReceiveHit(float dmg, IAttackerControllable attacker, Skill skill);
		float ReceiveSupport(float heal, IAttackerControllable supporter, Skill skill);
		BoundingRect BoundingRectangle { get; }
		Vector3 SpawnPoint { get; set; }
		SkinType SkinType { get; set; }
		float RespawnInterval { get; set; }
		IAttackerControllable Killer { get; set; }
		void OnBoostRecieve(EntityBoost boost);
		void OnBoostRemove(EntityBoost boost);
		Renderer MainRenderer { get; }
		/// <summary>
		/// Any class already meets this member through object.ToString.
		/// </summary>
		string ToString();
		void Reset();
		/// <summary>
		/// This is a typed overload, separate from object.Equals(object).
		/// </summary>
		bool Equals(IEntityControllable other);
		bool HasInVisibilityRange(IEntityControllable target, float margin = 0);
		/// <summary>
		/// T must be a class type that implements IEntityControllable.
		/// </summary>
		T Cast<T>() where T : class, IEntityControllable;
		Vector2 GetIntersect2DPushDir(Vector2 pos, Vector3 moveV);
		float ChanceToBeSeen { get; }
		bool IsVisible { get; }
		bool IsHypothermic { get; }
		bool HasInRange(Vector3 targetPoint, float range);
		bool HasInRange(IEntityControllable target, float range);
		bool HasInLineOfSight(IEntityControllable target);
		MorphEffect Morph(Transform morphPrefab, float expectedMorhTime);
		void UnMorph();
		MorphEffect CurrentMorphEffect { get; }
		void SetTemporaryAnimationState(int stateId, float speed, float time);
		void SetAnimationState(int stateId, float speed);
		/// <summary>
		/// Gold comes back as a float and experience as an int, both chosen by the RewardKillState.
		/// </summary>
		float GetGivenGold(RewardKillState rewardState);
		int GetGivenExp(RewardKillState rewardState);
		void FireOnDeath();
		float CalculateHit(float dmg, IAttackerControllable attacker, Skill skill);
		ISendableList<DamageRedirectInfo> DamageRedirectList { get; }
		float SimpleShieldSummaryLife { get; }
	}
}
