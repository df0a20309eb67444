using UnityEngine;

public class PositionNRotationFollow : MonoBehaviour
{
	public Transform target;
	Transform trans;
	
	void Awake ()
	{
		trans = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Copies world position and rotation every frame, so target must be assigned.
		trans.position = target.position;
		trans.rotation = target.rotation;
	}
}
