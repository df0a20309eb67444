using System;
using UnityEngine;

/// <summary>
/// Calls a method once after a delay, then removes its own GameObject.
/// </summary>
public class MethodActivator : MonoBehaviour
{
	private Action method;
	private float activationTime;

	public void SetMethodToActivate(Action methodToActivate, float delay)
	{
		method = methodToActivate;
		activationTime = Time.time + delay;
	}

	void Update()
	{
		if (method == null || Time.time < activationTime)
			return;
		Action toCall = method;
		method = null;
		toCall();
		Destroy(gameObject);
	}
}
