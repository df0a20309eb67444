/*
 * Deletes every PlayerPrefs entry as soon as this object wakes.
 */
using UnityEngine;

public class Detete_player_info : MonoBehaviour {

	void Awake () {
		PlayerPrefs.DeleteAll();
	}
}
