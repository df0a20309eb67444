using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the map's renderers that the in-game lights act on.
/// </summary>
public class LightManager : MonoBehaviour
{
	public static LightManager instance;

	private readonly List<Renderer> renderersAffectedByLight = new List<Renderer>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void AddRendererAffectedByLight(Renderer renderer)
	{
		if (renderer != null && !renderersAffectedByLight.Contains(renderer))
			renderersAffectedByLight.Add(renderer);
	}
}
