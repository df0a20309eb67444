using UnityEngine;

/// <summary>
/// A full-screen pass on its camera's image with the given material.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraPostprocess : MonoBehaviour {

	public Material mat;
}
