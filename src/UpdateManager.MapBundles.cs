using System.Collections;
using System.Linq;

/// <summary>
/// The map bundles MapManager asks for: the bundle names of the update list, and loads it waits
/// on.
/// </summary>
public partial class UpdateManager
{
	int bundlesLoading;

	/// <summary>
	/// Every bundle name of the update list, separated by ':' as MapManager splits them.
	/// </summary>
	public string dependencyInfo
	{
		get { return string.Join(":", allBundles.Select(s => s.Trim()).ToArray()); }
	}

	/// <summary>
	/// True when every bundle LoadBundle asked for is loaded or failed.
	/// </summary>
	public bool allBundlesLoaded
	{
		get { return bundlesLoading == 0; }
	}

	public void LoadBundle(string name)
	{
		bundlesLoading++;
		StartCoroutine(LoadBundleCounted(name));
	}

	IEnumerator LoadBundleCounted(string name)
	{
		yield return StartCoroutine(LoadBundleCorutine(name));
		bundlesLoading--;
	}
}
