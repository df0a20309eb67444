/*
 * Spins the object for timeTo seconds, then snaps its local rotation to identity and disables this
 * component.
 */
using UnityEngine;

public class Axis_rotation_disabled_in_time : MonoBehaviour {
	
	public float X = 0;
	public float Y = 0;
	public float Z = 0;
	public bool randomHalf=false;
	public float timeTo=1;
	
	
	
	bool waschecked;
	float clock;
	float randomHalfValue=1.0f;
	
	
	void Awake()
	{
		if(randomHalf==true)
		{
			randomHalfValue=Random.Range(0.4f,1.2f);
		}else randomHalfValue=1.0f;
		
	}
	
	
	
	void Update () {
		
		clock+=Time.deltaTime;
		
		// Speeds are degrees per second, scaled by the optional random factor.
		transform.Rotate(X*Time.deltaTime*randomHalfValue,Y*Time.deltaTime*randomHalfValue,Z*Time.deltaTime*randomHalfValue);
		
		// waschecked stays true and clock is never cleared, so after a re-enable the object keeps
		// rotating.
		if(clock>timeTo && waschecked==false)
		{
			transform.localRotation=Quaternion.Euler(0,0,0);
			this.enabled=false;
			waschecked=true;
		}
		
	}
}
