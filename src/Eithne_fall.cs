/*
 * After timeToFall seconds, moves the object along its local up axis at fallSpeed per second; the
 * default of -1 moves it down.
 */
using UnityEngine;

public class Eithne_fall : MonoBehaviour
{
	private float timer;
	public float timeToFall = 10;
	public float fallSpeed = -1;

	void Update()
	{
		timer += Time.deltaTime;
		if (timer > timeToFall)
			transform.Translate(Vector3.up * fallSpeed * Time.deltaTime);
	}
}
