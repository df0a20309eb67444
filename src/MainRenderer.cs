using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Points at the renderers that make up a unit's model: the main one, the others that must be
/// shown and hidden with it, the shadow blob, the weapon attachment points and the points that
/// shots and special effects start from.
/// </summary>
public class MainRenderer : MonoBehaviour
{
	public Renderer mainRenderer;
	public List<Renderer> otherImportant = new List<Renderer>();
	public Renderer shadow;
	public List<Transform> weaponBones = new List<Transform>();
	public List<Transform> fxForWeapons = new List<Transform>();
	public Transform shootOffsetTransform;
	public Transform specialOffsetTransform;

	private Material mainMaterial;

	void Awake()
	{
		if (mainRenderer == null)
			mainRenderer = GetComponent<Renderer>();
		if (mainRenderer != null)
			mainMaterial = mainRenderer.sharedMaterial;
	}

	public void HideAllRenderers()
	{
		SetRenderersEnabled(false);
	}

	public void ShowAllRenderers()
	{
		SetRenderersEnabled(true);
	}

	/// <summary>
	/// Puts back the material the main renderer started with.
	/// </summary>
	public void SetMainMaterial()
	{
		if (mainRenderer != null && mainMaterial != null)
			mainRenderer.sharedMaterial = mainMaterial;
	}

	private void SetRenderersEnabled(bool value)
	{
		if (mainRenderer != null)
			mainRenderer.enabled = value;
		if (otherImportant != null)
			foreach (Renderer r in otherImportant)
				if (r != null)
					r.enabled = value;
		if (shadow != null)
			shadow.enabled = value;
	}
}
