/*
 * Delegate types for the events units raise in play: targeting and auto-attacks, bullet hits,
 * positions and spawns, state changes, movement and flight, kills, gold drops, stance changes and
 * skill level changes. Where a handler gets both an old and a new value, the old one comes first.
 */
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
	public delegate void NewAttackTargetEvent(IAttackerControllable attacker, IEntityControllable target);
	
	public delegate void OnAutoAttack(IAttackerControllable attacker, IEntityControllable target);
	
	public delegate void BulletHitEvent(IEntityControllable victim);
	
	public delegate void BulletPosEvent(Vector3 position);
	
	public delegate void BulletSpawnEvent(BulletEffect bullet);
	
	public delegate void OnEntityStateChangedHandler(EntityState before, EntityState after, IEntityControllable entity);
	
	public delegate void MoveTargetPositionChangedHandler(IMoverControllable mover, Vector3 targetPosition);
	
	public delegate void OnFlyEvent(IMoverControllable mover, float yOffset, float time);
	
	public delegate void OnTimeMoveEvent(IMoverControllable mover, Vector3 from, Vector3 to, float time);
	
	public delegate void OnHandleKill(IEntityControllable victim, KillState killState);
	
	public delegate void OnGoldDrop(IEntityControllable victim, float gold, IHeroControllable hero);
	
	public delegate void OnStanceChange(IHeroControllable sender, int before, int after);
	
	public delegate void SpawnCreatedEvent(ISpawnControllable spawn);
	
	public delegate void OnSkillLevelChange(int before, int after, Skill skill);
	/// <summary>
	/// This has the same signature as OnSkillLevelChange but is a separate delegate type. C# does
	/// not convert an instance of one into the other, although one method can be bound to either.
	/// </summary>
	public delegate void OnSkillLevelChanged(int before, int after, Skill skill);
}
