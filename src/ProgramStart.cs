using UnityEngine;

/// <summary>
/// The program's start, in place of the editor's scenes: for each scene the code loads, the
/// objects it holds, with the fields the editor would have set, and the prefabs that
/// Resources.Load hands out. The host registers these and loads FirstScene.
/// </summary>
public static class ProgramStart
{
    public const string FirstScene = "updater";

    public static void Register()
    {
        Engine.RegisterPrefab("BuildInfo", BuildInfoPrefab);
        Engine.RegisterScene("updater", Updater);
    }

    static GameObject BuildInfoPrefab()
    {
        var info = new GameObject("BuildInfo").AddComponent<BuildInfo>();
        info.version = "1";
        info.branch = "main";
        info.time = 1;
        info.stage = Stage.PRODUCTION;
        return info.gameObject;
    }

    static void Updater()
    {
        var managers = new GameObject("DontDestroyManagers");
        managers.AddComponent<DontDestroyManagers>();
        Child(managers, "QualityManager").AddComponent<QualityManager>();
        Child(managers, "FileDownloader").AddComponent<FileDownloader>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
