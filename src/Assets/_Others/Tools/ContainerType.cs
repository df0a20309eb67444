/*
 * Storage targets stored as a byte: prefs, file and cache, each with an encrypted variant.
 */
namespace Assets._Others.Tools {
	public enum ContainerType : byte {
		Prefs,
		PrefsEncrypted,
        File,
        FileEncrypted,
        Cache,
        CacheEncrypted
	}
}
