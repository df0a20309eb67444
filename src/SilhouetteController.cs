using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the main camera: outlines the selected models, each in its own colour.
/// </summary>
public class SilhouetteController : MonoBehaviour
{
	public static SilhouetteController instance;

	private readonly Dictionary<MainRenderer, Color> silhouettes = new Dictionary<MainRenderer, Color>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void AddSilhouette(MainRenderer mainRenderer, Color color)
	{
		if (mainRenderer == null)
			return;
		silhouettes[mainRenderer] = color;
	}

	public void RemoveSilhouette(MainRenderer mainRenderer)
	{
		if (mainRenderer == null)
			return;
		silhouettes.Remove(mainRenderer);
	}
}
