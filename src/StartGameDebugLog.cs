/*
 * Writes one start message to the log when this object awakes.
 */
using UnityEngine;

public class StartGameDebugLog : MonoBehaviour
{
	void Awake()
	{
		Debug.Log("Game Start!");
	}
}
