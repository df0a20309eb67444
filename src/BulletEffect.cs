using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// A shot travelling from its sender to a target entity or point. On arrival it hits the target
/// entity through its controller and explodes; with speed 0 it arrives at once.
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
		if (sender != null)
			transform.position = sender.ShootStartPosition;
	}

	protected virtual void Update()
	{
		if (!IsSending || exploded)
			return;
		Vector3 target = targetTransform != null ? targetTransform.position : targetPosition;
		Vector3 toTarget = target - transform.position;
		float step = speed * Time.deltaTime;
		if (speed <= 0 || toTarget.magnitude <= step)
		{
			transform.position = target;
			Arrive();
		}
		else
		{
			transform.position += toTarget.normalized * step;
		}
	}

	private void Arrive()
	{
		IEntityControllable victim = null;
		if (targetTransform != null)
			victim = targetTransform.GetComponentInParent<Entity>();
		if (victim != null && victim.IsAlive)
		{
			if (victim.Controller != null)
				victim.Controller.HandleHit(damage, sender, skill);
			else
				victim.ReceiveHit(damage, sender, skill);
			if (onHit != null)
				onHit(victim);
		}
		ForceExplode();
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
