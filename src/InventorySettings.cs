using System;

/// <summary>
/// Money rules of the current game mode: the starting wallet, inventory sizes and the kill and
/// assist rewards. InGameSettings.Setup makes its own the current one.
/// </summary>
[Serializable]
public class InventorySettings
{
    public static InventorySettings currentInstance;

    public float cash;
    public float cashIncrease;

    public int maxItemCount;
    public int maxConsumableItemCount;

    public int perPlayerLevelKillCash;
    public int perPlayerBaseKillCash;
    public int perPlayerLevelAssistCash;
    public int perPlayerBaseAssistCash;
    public int teamCashPerPlayerKilled;

    public int finishKillingSpree;
    public int per2ndKill;
    public int per3rdKill;
    public int perDoubleKill;
    public int perTripleKill;
    public int perFirstBlood;
    public int perLowerLevel;
    public int perUpperLevel;
}
