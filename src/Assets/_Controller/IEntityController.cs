/*
 * Declares what an entity controller offers: the entity it drives, whether it is the master and
 * whether input is local, and calls for damage, healing, boosts, forced movement, respawn, lost
 * life and damage redirection. Listeners can subscribe to the hit, support and kill events.
 */
using System;
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using UnityEngine;

namespace Assets._Controller
{
	/// <summary>
	/// Drives one entity. The master controller runs the rules on the game master; a slave
	/// controller applies what the master sends.
	/// </summary>
	public interface IEntityController
	{
		IEntityControllable Entity { get; }
		bool IsEntityMaster { get; }
		bool IsLocalInput { get; }
		/// <summary>
		/// The lowercase name matches Unity's Behaviour.enabled, so a MonoBehaviour controller
		/// meets this member with no extra code.
		/// </summary>
		bool enabled { get; set; }
		event Action<float, IAttackerControllable, Skill> onHandleHit;
		event Action<float, IAttackerControllable, Skill> onHandleSupport;
		event OnHandleKill onHandleKill;
		void Initialize();
		void HandleHit(float dmg, IAttackerControllable attacker, Skill skill = null, bool forceDmg = false);
		void HandleSupport(float heal, IAttackerControllable supporter, Skill skill);
		void HandleEntityBoost(EntityBoost boost);
		void HandleEntityBoosts(IEnumerable<EntityBoost> boosts);
		void HandleRemoveEntityBoost(EntityBoost boost);
		/// <summary>
		/// Without a slideTime the slide takes half a second.
		/// </summary>
		void SlideToPosition(Vector3 pos, float slideTime = 0.5f);
		void BindToPos(Vector3 pos, float range, float slideSpeed, float time);
		void FlyOverGround(float yOffset, float time);
		void Respawn(Vector3 pos);
		void SetLostEntityLife(float lostLife);
		void AddDamageRedirection(DamageRedirectInfo info);
	}
}
