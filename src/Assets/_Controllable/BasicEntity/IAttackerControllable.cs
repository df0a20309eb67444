/*
 * Contract for units that fight. It covers a current attack target with auto-targeting, attack
 * speed and damage with their base and boost parts, range checks, flags for effects that stop
 * attacks or casts, and casting skills given as an object or found by id. It extends
 * IEntityControllable, so every attacker is also a full entity.
 */
using System.Collections.Generic;
using Assets._Controllable._EntityPreferences;
using Assets._Controller.Dispatcher;

namespace Assets._Controllable.BasicEntity
{
	/// <summary>
	/// A unit that auto-attacks a target and casts skills.
	/// </summary>
	public interface IAttackerControllable : IEntityControllable
	{
		IEntityControllable AttackTarget { get; set; }
		bool HasAttackTarget { get; }
		AttackMode AttackMode { get; set; }
		bool IsAutoTargetEnabled { get; set; }
		/// <summary>
		/// Attack speed and damage each come as a final value plus a base and a boost part, and
		/// damage also exposes its boost list.
		/// </summary>
		float AttackSpeed { get; }
		float AttackSpeedBoostValue { get; }
		float AttackSpeedBase { get; }
		float AttackInterval { get; }
		float AttackRange { get; }
		float Damage { get; }
		float DamageBoostValue { get; }
		float DamageBase { get; }
		List<EntityBoost> DamageBoosts { get; }
		float Distortion { get; }
		float Expertise { get; }
		float Vampirism { get; }
		bool IsStunned { get; }
		bool IsBlind { get; }
		bool IsConfused { get; }
		bool IsDisarmed { get; }
		bool IsWorldBaned { get; }
		bool IsSilenced { get; }
		bool IsCastingBlockedByBoostsOrDeath { get; }
		float CooldownReduction { get; }
		BulletEffect SimpleAttackBullet { get; set; }
		float LastAttackTime { get; }
		/// <summary>
		/// The margin is optional and defaults to zero.
		/// </summary>
		bool HasInAttackRange(IEntityControllable target, float margin = 0);
		void UseSkill(Skill skill, SkillParams param);
		/// <summary>
		/// FindSkillId and GetSkill convert between a skill and its int id.
		/// </summary>
		int FindSkillId(Skill skill);
		Skill GetSkill(int skillId);
		Skill LastCastedSkill { get; set; }
		AttackPowerType PowerType { get; }
		WeaponType WeaponType { get; }
	}
}
