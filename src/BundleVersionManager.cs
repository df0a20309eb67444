using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads the asset version list: one bundle a line, "fileName assetVersion buildVersion sizeInMB".
/// </summary>
public static class BundleVersionManager
{
    public class AssetVersionData
    {
        public int assetVersion;
        public string buildVersion;
        public float fileSize;
    }

    /// <summary>
    /// The texture compression folder of the device's assets; empty where the assets are not
    /// split by compression (every platform but Android).
    /// </summary>
    public static string GetAndroidAssetCompression()
    {
        return Application.platform == RuntimePlatform.Android ? "ETC1" : string.Empty;
    }

    public static string GetAndroidAssetVersionFileName()
    {
        string compression = GetAndroidAssetCompression();
        return compression == string.Empty ? "versions" : "versions_" + compression;
    }

    public static Dictionary<string, AssetVersionData> LoadAssetVersions(string versions)
    {
        var result = new Dictionary<string, AssetVersionData>();
        foreach (var line in versions.Split('\n'))
        {
            var s = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (s.Length < 4)
                continue;
            result[s[0]] = new AssetVersionData
            {
                assetVersion = int.Parse(s[1]),
                buildVersion = s[2],
                fileSize = float.Parse(s[3], CultureInfo.InvariantCulture)
            };
        }
        return result;
    }
}
