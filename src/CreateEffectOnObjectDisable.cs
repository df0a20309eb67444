using UnityEngine;

/// <summary>
/// Plays an effect where its object is at the moment the object is disabled or destroyed; once.
/// </summary>
public class CreateEffectOnObjectDisable : MonoBehaviour
{
	public Transform effect;

	private bool created;

	void OnDisable()
	{
		if (created || effect == null)
			return;
		created = true;
		EffectManager.CreateFxEffect(effect, EffectManager.Transform, transform.position, transform.rotation);
	}
}
