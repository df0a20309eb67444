using UnityEngine;

/// <summary>
/// Releases its effect object liveTime seconds after it was set up.
/// </summary>
public class Autodestroy : MonoBehaviour
{
	public float liveTime = 5f;

	private float age;
	private bool isInPool;

	/// <summary>
	/// True once released; the object is gone and must not be released again.
	/// </summary>
	public bool IsInPool
	{
		get { return isInPool; }
	}

	private void OnEnable()
	{
		age = 0;
		isInPool = false;
	}

	private void Update()
	{
		if (isInPool)
			return;
		age += Time.deltaTime;
		if (age >= liveTime)
			Release();
	}

	public void Release()
	{
		if (isInPool)
			return;
		isInPool = true;
		EffectManager.ReleaseOrDestroyGameObject(gameObject);
	}
}
