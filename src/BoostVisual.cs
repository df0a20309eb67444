using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using UnityEngine;

/// <summary>
/// Marker shown on an entity while a boost of one type lies on it; it follows the entity and goes
/// away when no boost of that type is left.
/// </summary>
public class BoostVisual : MonoBehaviour
{
	public Entity target;
	public BoostType boostType;

	private void LateUpdate()
	{
		if (target == null || !target.IsAlive || !HasBoost())
		{
			EffectManager.ReleaseOrDestroyGameObject(gameObject);
			return;
		}
		transform.position = target.Position;
	}

	private bool HasBoost()
	{
		foreach (var boost in target.AllCollectedBoosts)
		{
			if (boost != null && boost.type == boostType)
				return true;
		}
		return false;
	}
}
