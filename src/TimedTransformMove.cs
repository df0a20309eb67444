/*
 * Moves the transform at velocity moveV for activeTime seconds, then snaps it to the exact end
 * point and removes the component. Init restarts the timer and start point for components added
 * from code.
 */
using UnityEngine;

public class TimedTransformMove : MonoBehaviour {
	public Vector3 moveV;
	public float activeTime = 1f;
	float startTime;
	
	Vector3 startPosition;
	Transform trans;
	
	void Awake()
	{
		trans = transform;
		startPosition = trans.position;
		startTime = Time.time;
	}
	
	void Update()
	{
		trans.position += moveV*Time.deltaTime;
		if(Time.time - startTime > activeTime)
		{
			// Snapping removes drift from uneven frame times: moveV (2,0,0) over 1.5 s always ends
			// 3 units along x.
			trans.position = startPosition + moveV*activeTime;
			Destroy(this);
		}
	}
	
	public void Init(Vector3 moveV, float activeTime)
	{
		trans = transform;
		startTime = Time.time;
		this.moveV = moveV;
		this.activeTime = activeTime;
		startPosition = trans.position;
	}
}
