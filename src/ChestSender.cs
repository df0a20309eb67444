using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Wraps a chest; all replication comes from EntitySender with the same 0.3 send interval as the
/// other static entities.
/// </summary>
internal class ChestSender : Assets._Network.Sender.BasicEntity.EntitySender, Assets._Controllable.BasicEntity.IEntityControllable, IChestControllable
{
    /// <summary>
    /// Reference to target chest
    /// </summary>
    private readonly Chest chest;

    /// <summary>
    /// Initialize chest sender
    /// </summary>
    /// <param name="entity">chest</param>
    public ChestSender(Chest entity)
        : base(entity, 0.3f)
    {
        chest = entity;
    }
}
