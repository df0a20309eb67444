using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using UnityEngine;

/// <summary>
/// What the master and the slave controller of an entity do alike: boost lists, the moves only a
/// mover carries out, the life and the damage redirections they set.
/// </summary>
public abstract class EntityController : MonoBehaviour
{
	public abstract IEntityControllable Entity { get; }

	public abstract void HandleEntityBoost(EntityBoost boost);

	public void HandleEntityBoosts(IEnumerable<EntityBoost> boosts)
	{
		if (boosts == null)
			return;
		foreach (EntityBoost boost in boosts)
			HandleEntityBoost(new EntityBoost(boost));
	}

	public virtual void HandleRemoveEntityBoost(EntityBoost boost)
	{
		if (boost != null)
			Entity.OnBoostRemove(boost);
	}

	public virtual void SlideToPosition(Vector3 pos, float slideTime = 0.5f)
	{
	}

	public virtual void BindToPos(Vector3 pos, float range, float slideSpeed, float time)
	{
	}

	public virtual void FlyOverGround(float yOffset, float time)
	{
	}

	public void SetLostEntityLife(float lostLife)
	{
		Entity.LostLife = Mathf.Clamp(lostLife, 0, Entity.MaxLife);
	}

	public void AddDamageRedirection(DamageRedirectInfo info)
	{
		if (info != null)
			Entity.DamageRedirectList.Add(info);
	}
}
