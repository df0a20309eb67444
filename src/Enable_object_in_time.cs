/*
 * Keeps one required and one optional object inactive, then activates them timeToActive seconds
 * after this component is enabled. Each enable hides them again and restarts the timer.
 */
using UnityEngine;

public class Enable_object_in_time : MonoBehaviour {
	
	public Transform prefab1=null;
	public Transform prefab2=null;
	public float timeToActive=1;
	
	float clock;
	bool Changed;
	
	void Awake()
	{
		
		// Only prefab2 is optional: Update and OnEnable use prefab1 without a null check.
		if(prefab1)
			prefab1.gameObject.SetActive(false);
		else{
			Debug.LogError("Null prefab1 in "+this.name);
		}
		if(prefab2)prefab2.gameObject.SetActive(false);
	}
	
	void Update()
	{
		clock+=Time.deltaTime;
		if(clock>timeToActive && Changed==false)
		{
			prefab1.gameObject.SetActive(true);
			if(prefab2)prefab2.gameObject.SetActive(true);
			Changed=true;
		}
	}
	
	/// <summary>
	/// OnEnable also runs right after Awake on first activation, so hiding and resetting here
	/// covers both the first run and every reactivation.
	/// </summary>
	void OnEnable()
	{
		prefab1.gameObject.SetActive(false);
		if(prefab2)prefab2.gameObject.SetActive(false);
		Changed=false;
		clock=0;
	}
	
}
