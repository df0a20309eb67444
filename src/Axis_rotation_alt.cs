/*
 * Rotates the object every frame about its local right, up and forward axes. Awake can replace the
 * speeds once with random values.
 */
using UnityEngine;

public class Axis_rotation_alt : MonoBehaviour {
	
	public float X = 0;
	public float Y = 0;
	public float Z = 0;
	public bool randomHalf=false;
	public bool randomFromRange=false;
	
	float randomHalfValue=1.0f;
	public float Random_multi=180;
	
	
	void Awake()
	{
		if(randomHalf==true)
		{
			randomHalfValue=Random.Range(0.4f,1.2f);
		}else randomHalfValue=1.0f;
		
		if(randomFromRange==true)
		{
			// These random values overwrite the inspector speeds; with the default Random_multi of
			// 180, each axis gets a speed between -180 and 180 degrees per second.
			X=Random.Range(-Random_multi,Random_multi);
			Y=Random.Range(-Random_multi,Random_multi);
			Z=Random.Range(-Random_multi,Random_multi);
		}
		
	}
	
	
	
	void Update () {
		
			// The three Rotate calls apply one axis after another, each in the object's current
			// local space.
			transform.Rotate(Vector3.right*Time.deltaTime*X);
			transform.Rotate(Vector3.up*Time.deltaTime*Y);
			transform.Rotate(Vector3.forward*Time.deltaTime*Z);
		
	}
}
