using UnityEngine;

public class PositionFollow : MonoBehaviour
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
		// Does nothing while no target is set. Only world position is copied, every frame.
		if( trans != null && target != null)
		{
			trans.position = target.position;
		}
	}
}
