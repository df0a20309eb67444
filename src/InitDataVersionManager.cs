using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// The init data versions list: a line an upload, "buildTime buildVersion". Init data files are
/// named by the build time they were uploaded with.
/// </summary>
public static class InitDataVersionManager
{
    static readonly SortedDictionary<int, string> versions = new SortedDictionary<int, string>();

    public static void LoadInitDataVersions(string text)
    {
        versions.Clear();
        foreach (var line in text.Split('\n'))
        {
            var s = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int time;
            if (s.Length > 0 && int.TryParse(s[0], out time))
                versions[time] = s.Length > 1 ? s[1] : string.Empty;
        }
    }

    /// <summary>
    /// The newest upload made no later than the build, or 0 when there is none.
    /// </summary>
    public static int GetLatestVersion(int workingTime)
    {
        return versions.Keys.Where(t => t <= workingTime).DefaultIfEmpty(0).Max();
    }

    /// <summary>
    /// Records an upload for this build and returns the whole list to store.
    /// </summary>
    public static string AddInitDataVersion(int workingTime, string workingVersion)
    {
        versions[workingTime] = workingVersion;
        var text = new StringBuilder();
        foreach (var v in versions)
            text.Append(v.Key).Append(' ').Append(v.Value).Append('\n');
        return text.ToString();
    }
}
