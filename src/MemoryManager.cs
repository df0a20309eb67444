using UnityEngine;

/// <summary>
/// Frees what the scene being left no longer needs, around the loads of the game and the main
/// menu.
/// </summary>
public static class MemoryManager
{
	/// <summary>
	/// The menu's cached textures are dropped before the game scene loads.
	/// </summary>
	public static void ClearBeforeLoadingGame()
	{
		ClearTextures();
		Collect();
	}

	/// <summary>
	/// The game's cached textures are dropped before the main scene loads.
	/// </summary>
	public static void ClearBeforeLoadingMain()
	{
		ClearTextures();
		Collect();
	}

	public static void ClearAfterLoadingMain()
	{
		Collect();
	}

	private static void ClearTextures()
	{
		if (TextureManager.instance != null)
		{
			TextureManager.instance.ClearDictionaries();
		}
	}

	private static void Collect()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
