using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// The object's component of type T, added first when it has none.
	/// </summary>
	public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
	{
		T existing = gameObject.GetComponent<T>();
		if (existing != null)
			return existing;
		return gameObject.AddComponent<T>();
	}
}
