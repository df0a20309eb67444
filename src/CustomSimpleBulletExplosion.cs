/*
 * Holds only a reference to an explosion transform and has no behaviour.
 */
using UnityEngine;

public class CustomSimpleBulletExplosion : MonoBehaviour {

	public Transform explosion;
}
