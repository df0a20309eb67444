/*
 * Raises onVisibleChange with this GameObject and the new state whenever Unity reports that its
 * renderer became visible or invisible to any camera.
 */
using UnityEngine;

public class RenderChecker: MonoBehaviour
{
	public delegate void OnVisibleChange(GameObject go, bool isVisible);

	public event OnVisibleChange onVisibleChange;
	
	void OnBecameInvisible()
	{
		if(onVisibleChange != null)
			onVisibleChange(gameObject, false);
	}

	void OnBecameVisible()
	{
		if(onVisibleChange != null)
			onVisibleChange(gameObject, true);
	}
}
