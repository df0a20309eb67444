using UnityEngine;

public enum Stage
{
    DEV,
    STABLE,
    PRODUCTION
}

/// <summary>
/// The build's identity, set on the BuildInfo prefab when the build is made.
/// </summary>
public class BuildInfo : Singleton<BuildInfo>
{
    public string version;
    public string branch;
    public int time;
    public Stage stage;

    public string FullVersion
    {
        get { return version + ":" + branch; }
    }
}
