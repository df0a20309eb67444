using UnityEngine;

/// <summary>
/// An effect object that can be handed back when it is no longer shown.
/// </summary>
public class IPoolableEffect : MonoBehaviour
{
	public void Release()
	{
		EffectManager.ReleaseOrDestroyGameObject(gameObject);
	}
}
