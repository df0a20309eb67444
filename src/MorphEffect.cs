using UnityEngine;

/// <summary>
/// A model shown in place of an entity while it is morphed. Follows its entity until released.
/// </summary>
public class MorphEffect : MonoBehaviour
{
	public MainRenderer MainRendererComponent;
	public float expectedTime;
	public Transform followed;

	void Awake()
	{
		if (MainRendererComponent == null)
			MainRendererComponent = GetComponentInChildren<MainRenderer>();
	}

	void LateUpdate()
	{
		if (followed != null)
		{
			transform.position = followed.position;
			transform.rotation = followed.rotation;
		}
	}
}
