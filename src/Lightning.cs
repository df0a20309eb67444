using UnityEngine;

/// <summary>
/// A bolt drawn from its own position to a target; it turns toward the target every frame.
/// </summary>
public class Lightning : MonoBehaviour
{
	private Transform target;

	public Transform Target
	{
		get { return target; }
	}

	public void SetTarget(Transform target)
	{
		this.target = target;
		UpdateBolt();
	}

	private void LateUpdate()
	{
		UpdateBolt();
	}

	private void UpdateBolt()
	{
		if (target == null)
			return;
		Vector3 dir = target.position - transform.position;
		if (dir.sqrMagnitude > 0.0001f)
			transform.rotation = Quaternion.LookRotation(dir);
	}

	public void Release()
	{
		target = null;
		EffectManager.ReleaseOrDestroyGameObject(gameObject);
	}
}
