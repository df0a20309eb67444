/*
 * Turns and moves a CharacterController each frame from the Horizontal and Vertical input axes,
 * along its facing direction.
 */
using UnityEngine;

public class SimplePlayerControl : MonoBehaviour {

	private CharacterController controller;
	public float moveSpeed = 0.1f;
	public float turnSpeed = 45.0f;

	// Use this for initialization
	void Start () {
		controller = GetComponent<CharacterController>();
	}

	void Update()
	{
		//Get player input
		transform.Rotate(0, Input.GetAxis("Horizontal") * turnSpeed, 0);
		Vector3 motion = transform.forward;
		// Negative Vertical input gives a negative speed, so the controller moves backward.
		float motionSpeed = moveSpeed * Input.GetAxis("Vertical");

		//Move
		controller.SimpleMove(motion * motionSpeed);
	}
}
