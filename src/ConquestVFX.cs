using UnityEngine;

/// <summary>
/// The effects of a conquest point for each side: while it is being captured and once captured.
/// </summary>
public class ConquestVFX : MonoBehaviour
{
	public Transform westPrefabOnCapture;
	public Transform eastPrefabOnCapture;
	public Transform westPrefabCaptured;
	public Transform eastPrefabCaptured;
}
