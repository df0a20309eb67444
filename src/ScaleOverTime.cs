/*
 * Grows the scale uniformly by scalePerFrame each frame for time seconds after each enable, and
 * each re-enable first restores the scale captured in Awake. Start recaptures the scale and
 * restarts the timer.
 */
using UnityEngine;

public class ScaleOverTime: MonoBehaviour {
	public float scalePerFrame;
	public float time;

	protected float startTime;
	protected float endTime;

	Vector3 localScale;

	void Awake () {
		localScale = transform.localScale;
	}

	// Use this for initialization
	void Start () {
		startTime = Time.time;
		endTime = startTime + time;
		localScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		// Growth is per frame, not per second: 0.01 for 2 s at 60 fps adds about 1.2 to each axis.
		if(endTime >= Time.time)
			transform.localScale = new Vector3(transform.localScale.x + scalePerFrame, transform.localScale.y + scalePerFrame, transform.localScale.z + scalePerFrame);
	}
	
	void OnEnable()
	{
		startTime = Time.time;
		endTime = startTime + time;
		transform.localScale = localScale;
	}
}
