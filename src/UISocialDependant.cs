/*
 * Hides this object's dfControl at start unless its platform matches the active social platform.
 */
using UnityEngine;

public class UISocialDependant : MonoBehaviour 
{
    public SocialPlatform platform;

	// Use this for initialization
	void Start () 
    {
        if (platform != PersistentSingleton<SocialManager>.instance.CurrentPlatform)
        {
            GetComponent<dfControl>().Hide();
        }  
	}
}
