/*
 * Passes the inspector's state into the Animator once on Awake and sets its loop flag.
 */
using UnityEngine;

public class Death_vine_controller : MonoBehaviour
{
	public int state = 0;

	Animator anim;

	void Awake()
	{
		anim = GetComponent<Animator>();
		
		anim.SetInteger("state", state);
		anim.SetBool("loop", true);
	}
}
