using System;

/// <summary>
/// Respawn rules of the current game mode; InGameSettings.Setup makes its own the current one.
/// </summary>
[Serializable]
public class RespawnSettings
{
    public static RespawnSettings currentInstance;

    public float startRespawnInterval;
}
