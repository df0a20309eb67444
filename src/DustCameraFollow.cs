/*
 * Parents this object to the camera controller's transform at a fixed local offset. It destroys
 * the object when a level with a different name loads.
 */
using UnityEngine;

public class DustCameraFollow : MonoBehaviour
{
	public Vector3 offset;

	string loadedLevel;

	void Start () {
		loadedLevel = Application.loadedLevelName;
		transform.parent = CameraController.instance.trans;
		transform.localRotation = Quaternion.identity;
		transform.localPosition = offset;
	}

	void OnLevelWasLoaded(int level) {
		// An empty recorded name means Start has not run, so no comparison is made.
		if (string.IsNullOrEmpty(loadedLevel))
			return;
		if (!loadedLevel.Equals(Application.loadedLevelName))
		{
			Destroy(gameObject);
		}
	}
}
