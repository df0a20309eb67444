using UnityEngine;

/// <summary>
/// Destroys its GameObject, children included, after a given time.
/// </summary>
public class Destroyer : MonoBehaviour
{
	public void DestroyWithChildren(float time)
	{
		Destroy(gameObject, time);
	}
}
