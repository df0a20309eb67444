using UnityEngine;

/// <summary>
/// The art a unit type needs in the lobby, loaded by name: its icon, portrait and any further
/// textures.
/// </summary>
public class EntityLobbyDataPackage : MonoBehaviour
{
	public Texture2D icon;
	public Texture2D portait;
	public Texture2D[] neededTextures;
}
