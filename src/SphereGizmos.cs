/*
 * Draws a red editor gizmo sphere of radius viewSize at this position; the component removes
 * itself in Awake at runtime.
 */
using UnityEngine;

public class SphereGizmos : MonoBehaviour
{
	public float viewSize = 0.1f;
	
	void Awake()
	{
		Destroy(this);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.position, viewSize);
	}
}
