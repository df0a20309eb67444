/*
 * Spins the object at X, Y and Z degrees per second, optionally scaled by a random factor. Each
 * enable resets it to its starting local rotation and rolls the factor again.
 */
using UnityEngine;

public class Axis_rotation : MonoBehaviour {
	
	public float X = 0;
	public float Y = 0;
	public float Z = 0;
	public bool randomHalf=false;
	
	Quaternion startRotation;
	float randomHalfValue=1.0f;
	
	void Awake()
	{
		// Captured once, so every enable restarts from the same orientation.
		startRotation=transform.localRotation;
	}
	
	void OnEnable()
	{
		transform.localRotation = startRotation;
		
		
		if(randomHalf==true)
		{
			// A single factor between 0.4 and 1.2 scales all three axes.
			randomHalfValue=Random.Range(0.4f,1.2f);
		}else randomHalfValue=1.0f;

	}
	
	
	
	void Update () {
			
		transform.Rotate(X*Time.deltaTime*randomHalfValue,Y*Time.deltaTime*randomHalfValue,Z*Time.deltaTime*randomHalfValue);
		
	}
}
