using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads textures, skins and additive levels for the game. Assets come from what is registered
/// with Resources under their name; skin prefabs are cached by name once loaded.
/// </summary>
public class DataLoader : Singleton<DataLoader>
{
	public delegate void OnSkinLoaded(GameObject model, GameObject weapon, object data);

	/// <summary>
	/// The weapon of a skin is a prefab named after the skin with this suffix.
	/// </summary>
	public const string WeaponSuffix = "Weapon";

	private readonly Dictionary<string, GameObject> skinPrefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Null when no texture is registered under the name.
	/// </summary>
	public Texture2D LoadTexture(string textureName, LoadDataType dataType)
	{
		return Resources.Load<Texture2D>(textureName);
	}

	public IEnumerator LoadLevelAdditiveAsync(string levelName)
	{
		yield return Application.LoadLevelAdditiveAsync(levelName);
	}

	/// <summary>
	/// The skin skinName (or its model baseName, as skinName/baseName) is handed to onLoaded on the next frame:
	/// copies of the model and of its weapon when instantiate is set, else the cached prefabs. A
	/// missing skin gives a null model. Without onLoaded the skin is only cached.
	/// </summary>
	public void LoadSkinFromBundle(string skinName, OnSkinLoaded onLoaded, bool instantiate = true, object data = null, string baseName = null)
	{
		StartCoroutine(LoadSkin(skinName, onLoaded, instantiate, data, baseName));
	}

	private IEnumerator LoadSkin(string skinName, OnSkinLoaded onLoaded, bool instantiate, object data, string baseName)
	{
		yield return null;

		string assetName = string.IsNullOrEmpty(baseName) ? skinName : skinName + "/" + baseName;
		GameObject model = GetSkinPrefab(assetName);
		GameObject weapon = GetSkinPrefab(assetName + WeaponSuffix);

		if (onLoaded == null)
		{
			yield break;
		}

		if (instantiate)
		{
			model = model != null ? (GameObject)Instantiate(model) : null;
			weapon = weapon != null ? (GameObject)Instantiate(weapon) : null;
		}
		onLoaded(model, weapon, data);
	}

	private GameObject GetSkinPrefab(string assetName)
	{
		GameObject prefab;
		if (!skinPrefabs.TryGetValue(assetName, out prefab) || prefab == null)
		{
			prefab = Resources.Load<GameObject>(assetName);
			if (prefab != null)
			{
				skinPrefabs[assetName] = prefab;
			}
		}
		return prefab;
	}
}
