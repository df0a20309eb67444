/*
 * Stores the renderer's material after a startTime delay, either once in Awake or on every enable,
 * depending on the flag.
 */
using System.Collections;
using UnityEngine;

public class MaterialUpdater : MonoBehaviour {

	public bool updateTargetMaterialOnEnable;
	public float startTime;

	protected Material targetMaterial;
	public float updateInterval = 0.33f;

	void Awake() {

		if (!updateTargetMaterialOnEnable) {
			
			StartCoroutine( UpdateMaterial(startTime) );
		}
	}

	protected virtual void OnEnable()
	{
		if (updateTargetMaterialOnEnable) {

			StartCoroutine( UpdateMaterial(startTime) );
		}
	}

	IEnumerator UpdateMaterial(float time)
	{
		// targetMaterial stays unassigned until this wait ends.
		yield return new WaitForSeconds(time);

		// renderer.material returns this renderer's own material instance, so changes do not
		// affect other objects.
		targetMaterial = renderer.material;
	}
}
