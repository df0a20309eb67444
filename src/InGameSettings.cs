using System;
using Assets._Controllable._EntityPreferences;

/// <summary>
/// The rules of one game mode, as listed in the init data. MapManager calls Setup on the entry
/// for the loaded map's mode.
/// </summary>
[Serializable]
public class InGameSettings
{
    public static InGameSettings currentInstance;

    public GameMode gameMode;
    public float playersStartLockTime;

    public LevelSettings levelSettings;
    public InventorySettings inventorySettings;
    public RespawnSettings respawnSettings;

    /// <summary>
    /// Makes these settings and their level, inventory and respawn parts the current ones.
    /// </summary>
    public void Setup()
    {
        currentInstance = this;
        LevelSettings.currentInstance = levelSettings;
        InventorySettings.currentInstance = inventorySettings;
        RespawnSettings.currentInstance = respawnSettings;
    }
}
