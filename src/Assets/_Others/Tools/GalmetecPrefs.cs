using UnityEngine;

namespace Assets._Others.Tools
{
	/// <summary>
	/// The game's preference store. Every container kind is kept in PlayerPrefs under the key
	/// itself, so a value written to one container is found whichever container or flag a later
	/// call names.
	/// </summary>
	public static class GalmetecPrefs
	{
		/// <summary>
		/// The key of the cached init data that InitDataManager loads when offline.
		/// </summary>
		private const string InitDataKey = "init_data";

		/// <summary>
		/// Offline play needs the init data cached by an earlier online start.
		/// </summary>
		public static bool CanEnterOfflineMode
		{
			get { return HasKey(InitDataKey) && !string.IsNullOrEmpty(GetString(InitDataKey)); }
		}

		public static bool HasKey(string key, bool encrypted = true)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static string GetString(string key)
		{
			return PlayerPrefs.GetString(key, string.Empty);
		}

		public static void SetString(string key, string value, ContainerType container = ContainerType.PrefsEncrypted)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static void SetInt(string key, int value, ContainerType container = ContainerType.PrefsEncrypted)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
