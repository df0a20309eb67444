/*
 * Uses the same per-frame uniform growth for time seconds, but each enable resets the scale to (1,
 * 1, 1) instead of a captured scale, and only OnEnable starts the timer.
 */
using UnityEngine;

public class ScaleOverTimeAlt : MonoBehaviour {
	public float scalePerFrame;
	public float time;
	
	protected float startTime;
	protected float endTime;
	
	// Update is called once per frame
	void Update () {
		if(endTime >= Time.time)
			transform.localScale = new Vector3(transform.localScale.x + scalePerFrame, transform.localScale.y + scalePerFrame, transform.localScale.z + scalePerFrame);
	}
	
	void OnEnable()
	{
		startTime = Time.time;
		endTime = startTime + time;
		transform.localScale = new Vector3(1, 1, 1);
	}
}
