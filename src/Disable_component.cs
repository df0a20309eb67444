/*
 * After timeTo seconds, disables the Axis_rotation component on the same object, once.
 */
using UnityEngine;

public class Disable_component : MonoBehaviour {

	bool waschecked;
	float clock;
	public float timeTo=2;
	void Update () {
		
		clock+=Time.deltaTime;
		
		if(clock>timeTo && waschecked==false)
		{
			// Needs an Axis_rotation on this GameObject.
			GetComponent<Axis_rotation>().enabled=false;
			waschecked=true;
		}
		
	}
}
