/*
 * Draws a red editor gizmo sphere at the renderer's bounds center; Awake removes the component at
 * runtime.
 */
using UnityEngine;

public class SphereGizmosBoundsCenter: MonoBehaviour
{
	public float viewSize = 0.1f;
	
	void Awake()
	{
		Destroy(this);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(renderer.bounds.center, viewSize);
	}
}
