using UnityEngine;


/// <summary>
/// Empty component. Adding it has no effect beyond its presence on the object.
/// </summary>
public class ChainLightning_random : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
