using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

/// <summary>
/// A shot travelling from its sender to a target entity or point, after waiting sendWaitTime. On
/// arrival it hits the target entity through its controller; a shot at a point hits the enemies
/// within its skill's explosion range there, and a line shot every enemy it passes. It explodes on
/// arrival, or when its skill's work time is over (an aura stays on its target that long). With
/// speed 0 it arrives at once.
/// </summary>
public class BulletEffect : MonoBehaviour
{
	public float speed = 15f;
	public float sendWaitTime;
	public Transform afterHitLocalHeroEffect;

	public event BulletHitEvent onHit;
	public event BulletPosEvent onExplode;

	protected Transform targetTransform;
	protected Vector3 targetPosition;
	protected IAttackerControllable sender;
	protected Skill skill;
	protected float damage;
	private bool exploded;
	private float shotTime;
	private float arrivalTime = -1f;
	// The skill's hit area and work time, kept from the shot: an item's skill goes with its last copy.
	private float hitRange;
	private bool lineShot;
	private float workTime;
	private readonly List<int> hitIds = new List<int>();

	public bool IsInPool { get; set; }

	public bool IsLockingCast { get; set; }

	public bool IsSending { get; protected set; }

	public bool IsExploded { get { return exploded; } }

	public float Damage { get { return damage; } }

	public IAttackerControllable Sender { get { return sender; } }

	/// <summary>
	/// Plays this bullet's after-hit effect at the local hero's position.
	/// </summary>
	public void StartAfterHitLocalHeroEffect(Vector3 position)
	{
		if (afterHitLocalHeroEffect != null)
			EffectManager.CreateFxEffect(afterHitLocalHeroEffect, null, position, Quaternion.identity, 2f);
	}

	public virtual void Shot(Transform target, IAttackerControllable sender, float dmg, Skill skill)
	{
		targetTransform = target;
		Shot(target != null ? target.position : transform.position, sender, dmg, skill);
	}

	public virtual void Shot(Vector3 target, IAttackerControllable sender, float dmg, Skill skill)
	{
		targetPosition = target;
		this.sender = sender;
		damage = dmg;
		this.skill = skill;
		exploded = false;
		IsSending = true;
		IsInPool = false;
		shotTime = Time.time;
		arrivalTime = -1f;
		hitIds.Clear();
		hitRange = skill != null ? Mathf.Max(skill.ExplosionRange, 1f) : 0f;
		lineShot = skill != null && skill.TargetingType == Skill.TargetType.Line;
		workTime = skill != null ? skill.WorkTime : 0f;
		if (sender != null)
			transform.position = sender.ShootStartPosition;
	}

	protected virtual void Update()
	{
		if (!IsSending || exploded || Time.time - shotTime < sendWaitTime)
			return;
		Vector3 target = targetTransform != null ? targetTransform.position : targetPosition;
		if (arrivalTime >= 0)
		{
			transform.position = target;
			if (Time.time - arrivalTime >= workTime)
				ForceExplode();
			return;
		}
		Vector3 from = transform.position;
		Vector3 toTarget = target - from;
		float step = speed * Time.deltaTime;
		bool arrives = speed <= 0 || toTarget.magnitude <= step;
		transform.position = arrives ? target : from + toTarget.normalized * step;
		if (targetTransform == null && lineShot)
			HitEnemiesAlong(from, transform.position);
		if (arrives)
			Arrive();
	}

	private void Arrive()
	{
		if (targetTransform != null)
		{
			IEntityControllable victim = targetTransform.GetComponentInParent<Entity>();
			if (victim != null && victim.IsAlive)
				Hit(victim);
		}
		else if (hitRange > 0 && !lineShot)
		{
			HitEnemiesAlong(transform.position, transform.position);
		}
		if (workTime > 0)
			arrivalTime = Time.time;
		else
			ForceExplode();
	}

	/// <summary>
	/// Hits, once each, the enemies of the sender within the skill's explosion range (at least 1)
	/// of the way from one point to the other.
	/// </summary>
	private void HitEnemiesAlong(Vector3 from, Vector3 to)
	{
		if (sender == null)
			return;
		Vector2 a = new Vector2(from.x, from.z);
		Vector2 b = new Vector2(to.x, to.z);
		List<Entity> near = a == b ? QuadTreeFinder.FindCircle(a, hitRange) : QuadTreeFinder.FindInLine(a, b, hitRange);
		foreach (Entity entity in near)
		{
			if (!hitIds.Contains(entity.Id) && entity.IsAlive && entity.IsTargetable && sender.IsEnemy(entity))
			{
				hitIds.Add(entity.Id);
				Hit(entity);
			}
		}
	}

	private void Hit(IEntityControllable victim)
	{
		if (damage > 0 || targetTransform != null)
		{
			if (victim.Controller != null)
				victim.Controller.HandleHit(damage, sender, skill);
			else
				victim.ReceiveHit(damage, sender, skill);
		}
		if (onHit != null)
			onHit(victim);
	}

	/// <summary>
	/// Explodes where the bullet is now and releases it. A second call does nothing.
	/// </summary>
	public virtual void ForceExplode()
	{
		if (exploded)
			return;
		exploded = true;
		IsSending = false;
		if (onExplode != null)
			onExplode(transform.position);
		if (skill != null)
			skill.ReleaseBullet(this);
		onHit = null;
		onExplode = null;
		EffectManager.ReleaseOrDestroyGameObject(gameObject);
	}
}
