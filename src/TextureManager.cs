/*
 * Caches icon textures by name and loads missing ones through DataLoader. Requests that resolve to
 * null fall back to the "UnknownTexture" entry. Textures can also be added directly or removed and
 * unloaded, individually or per lobby data package.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureManager : Singleton<TextureManager>
{
	private Dictionary<string, Texture2D> textures;

	protected override void Awake()
	{
		textures = new Dictionary<string, Texture2D>();
		base.Awake();
	}

	public static string UknownTexture = "UnknownTexture";

	public void ClearDictionaries()
	{
		foreach (KeyValuePair<string, Texture2D> tex in textures)
		{
			if (tex.Value != null)
			{
				Resources.UnloadAsset(tex.Value);
			}
		}
		textures.Clear();
	}

	public Texture2D GetTexture(string name)
	{
		Texture2D textToRet = null;

		textToRet = TryLoadTexture(name);

		if (textToRet == null)
		{
			// If the fallback is missing too, null is returned.
			textToRet = TryLoadTexture(UknownTexture);
			Debug.LogWarning("No texture found for: " + name);
		}
		return textToRet;
	}

	private Texture2D TryLoadTexture(string name)
	{
		Texture2D tex = null;
		try
		{
			// A null load result is still cached, so later requests return null without reloading.
			// An exception is swallowed and leaves no entry, so that name is retried next time.
			if (!textures.TryGetValue(name, out tex))
			{
				Texture2D loadedObject = Singleton<DataLoader>.instance.LoadTexture(name, LoadDataType.Icons);
				textures[name] = loadedObject;
				tex = loadedObject;
			}
		}
		catch { }
		return tex;
	}

	public Texture2D GetIconForEntity(string name)
	{
		// Names are lowercased, so "Hero" and "hero" share one cache key.
		return GetTexture(name.ToLower());
	}

	public Texture2D GetPortraitForEntity(string name)
	{
		// For example, "Hero" looks up "portrait_hero".
		return GetTexture("portrait_" + name.ToLower());
	}

	public void AddTexture(Texture2D tex)
	{
		if (tex != null)
		{
			// Keyed by the texture's own name; a later texture with the same name replaces the
			// entry.
			textures[tex.name] = tex;
		}
	}

	public void AddTextures(Texture2D[] texs)
	{
		foreach (Texture2D tex in texs)
		{
			AddTexture(tex);
		}
	}

	public void AddTextures(List<Texture2D> texs)
	{
		foreach (Texture2D tex in texs)
		{
			AddTexture(tex);
		}
	}

	public void RemoveEndUnloadTexture(Texture2D tex)
	{
		if (tex != null)
		{
			// Removes the entry by name, then unloads the asset from memory.
			textures.Remove(tex.name);
			Resources.UnloadAsset(tex);
		}
	}


	public void RemoveTextures(EntityLobbyDataPackage pack)
	{
		RemoveEndUnloadTexture(pack.icon);
		RemoveEndUnloadTexture(pack.portait);
		if (pack.neededTextures != null)
		{
			foreach (Texture2D texture in pack.neededTextures)
			{
				RemoveEndUnloadTexture(texture);
			}
		}
	}

}
