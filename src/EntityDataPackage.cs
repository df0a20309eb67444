using UnityEngine;

/// <summary>
/// The art a unit type needs, loaded by name: its model (skin), portrait icon and auto-attack
/// bullet.
/// </summary>
public class EntityDataPackage : MonoBehaviour
{
	public Transform skin;
	public Texture2D icon;
	public BulletEffect bullet;
}
