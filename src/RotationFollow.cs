/*
 * Turns this transform toward the target's Euler angles, each scaled per axis by eulerRotFactor,
 * blending by step every frame: 1 copies at once, smaller values ease in. target must be assigned,
 * as Update reads it without a check.
 */
using UnityEngine;

public class RotationFollow : MonoBehaviour
{
	public Transform target;
	Transform trans;
	
	public Vector3 eulerRotFactor = Vector3.up;
	
	public float step = 1;
	
	void Awake ()
	{
		trans = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 rot = MulVec(target.rotation.eulerAngles, eulerRotFactor);
		// Shifts the target yaw by 360 when it is more than 180 away, so Lerp takes the short way:
		// current 350 and target 10 make target 370, and step 0.5 gives 360.
		if(rot.y - trans.rotation.eulerAngles.y> 180)
			rot.y -= 360f;
		else if(trans.rotation.eulerAngles.y - rot.y > 180)
			rot.y += 360f;
		
		Vector3 newRot = Vector3.Lerp(trans.rotation.eulerAngles, rot, step);
		
		trans.rotation = Quaternion.Euler(newRot);
	}
	
	Vector3 MulVec(Vector3 v1, Vector3 v2)
	{
		return new Vector3(v1.x*v2.x, v1.y*v2.y, v1.z*v2.z);
	}
}
