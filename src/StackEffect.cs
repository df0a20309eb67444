using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// A marker shown over an entity that counts the stacks of a named effect on it.
/// </summary>
public class StackEffect : MonoBehaviour
{
	public string stackName;
	public int count;
	public IEntityControllable target;
	public Vector3 offset = new Vector3(0f, 2.5f, 0f);

	void LateUpdate()
	{
		if (target == null || !target.IsAlive)
		{
			EffectManager.ReleaseOrDestroyGameObject(gameObject);
			return;
		}
		transform.position = target.Position + offset;
	}
}
