using UnityEngine;

/// <summary>
/// Moves its object under a new parent after a delay, optionally back onto the parent's origin,
/// then removes itself.
/// </summary>
public class ChangeParentAfterTime : MonoBehaviour
{
	private Transform newParent;
	private float changeTime;
	private bool resetLocalPosition;
	private bool waiting;

	public void Init(Transform parent, float time, bool resetPosition)
	{
		newParent = parent;
		changeTime = Time.time + time;
		resetLocalPosition = resetPosition;
		waiting = true;
	}

	void Update()
	{
		if (!waiting || Time.time < changeTime)
			return;
		waiting = false;
		if (newParent != null)
		{
			transform.parent = newParent;
			if (resetLocalPosition)
				transform.localPosition = Vector3.zero;
		}
		Destroy(this);
	}
}
