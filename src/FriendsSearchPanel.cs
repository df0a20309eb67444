using UnityEngine;

/// <summary>
/// Start and Update have no body; the component does nothing.
/// </summary>
public class FriendsSearchPanel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
