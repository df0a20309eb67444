using UnityEngine;

/// <summary>
/// A cached asset download together with the size it is known to have, so progress can be
/// reported in MB.
/// </summary>
public class WWWwraper
{
    readonly float fileSizeMB;

    public WWWwraper(string url, int version, float fileSizeMB)
    {
        this.fileSizeMB = fileSizeMB;
        WWW = WWW.LoadFromCacheOrDownload(url, version);
    }

    public WWW WWW { get; private set; }

    public string error { get { return WWW.error; } }
    public float progress { get { return WWW.progress; } }
    public AssetBundle assetBundle { get { return WWW.assetBundle; } }
    public float downloadedMB { get { return WWW.progress * fileSizeMB; } }
}
