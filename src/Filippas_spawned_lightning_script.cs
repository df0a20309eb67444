/*
 * Randomises a spawned lightning object once on Awake. It picks a sign, a cross-section size and a
 * length from the min/max ranges, and a yaw turn about the local up axis.
 */
using UnityEngine;


/// <summary>
/// Use for Filippa lightning effect.
/// </summary>
public class Filippas_spawned_lightning_script : MonoBehaviour 
{
	
	private float lightningYrot = 0.0f;
	
	public float sizeMin = 7.5f;
	public float sizeMax = 12f;
	public float xsizeMin = 9f;
	public float xsizeMax = 16f;
	public float rotMin = -25f;
	public float rotMax = 25f;
	
	float test = 0.0f;
	float size = 1.0f;
	float xsize = 1.0f;
	int mirror = 1;
	
	void Awake()
	{
		test = Random.Range (-1.0f, 1.0f);
		// Negative and positive draws are equally likely, so about half of the instances get a
		// sign of -1.
		if (test < 0.0f) this.mirror = 1; else this.mirror = -1;
		
		xsize = Random.Range (xsizeMin, xsizeMax);
		size = Random.Range (sizeMin, sizeMax);
		lightningYrot = Random.Range (rotMin, rotMax);
		
		
		// Example: xsize 10, size 8 and mirror -1 give a scale of (-10, -10, 8). Negating both X
		// and Y is the same as turning the object 180 degrees about Z.
		this.transform.localScale = new Vector3(xsize * mirror, xsize * mirror, size);
		this.transform.Rotate(Vector3.up * lightningYrot);
	}
}
