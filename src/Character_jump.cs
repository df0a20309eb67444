using UnityEngine;

public class Character_jump : MonoBehaviour {
	public float moveSpeed=10;
	public float howHigh=1;

	void Update () {
		
		// Move the object forward along its z axis moveSpeed units/second.
		transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
		// Not scaled by deltaTime. howHigh sets the bob frequency, and each frame steps up to one
		// unit.
		transform.Translate(Vector3.up*Mathf.Sin((howHigh)*Time.time*10));
	}
}
