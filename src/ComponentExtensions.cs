using UnityEngine;

public static class ComponentExtensions
{
	/// <summary>
	/// Returns the component of type T on the same GameObject, adding one first when there is none.
	/// </summary>
	public static T AddComponentIfMissing<T>(this Component component) where T : Component
	{
		T existing = component.GetComponent<T>();
		if (existing != null)
			return existing;
		return component.gameObject.AddComponent<T>();
	}
}
