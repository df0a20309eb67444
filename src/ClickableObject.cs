using System;
using UnityEngine;

/// <summary>
/// The click target of an entity. A click on it calls onClick with the clicked point, unless
/// clicks are blocked for the whole game.
/// </summary>
public class ClickableObject : MonoBehaviour
{
	public static bool blockAllClicks;

	public Action<Vector3> onClick;

	public void Click(Vector3 point)
	{
		if (blockAllClicks)
			return;
		if (onClick != null)
			onClick(point);
	}
}
