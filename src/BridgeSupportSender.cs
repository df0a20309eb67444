/*
 * Exposes a bridge support through the entity sender base, built with 0.3 as the base's second
 * argument, and keeps it typed as BridgeSupport.
 */
using Assets._Controllable.BasicEntity;
using ExitGames.Client.Photon;

public class BridgeSupportSender : Assets._Network.Sender.BasicEntity.EntitySender, IEntityControllable, IBridgeSupportControllable
{
    private readonly BridgeSupport support;

    /// <summary>
    /// Initialize bridge support sender
    /// </summary>
    /// <param name="entity">bridge support</param>
    public BridgeSupportSender(BridgeSupport entity)
        : base(entity, 0.3f)
    {
        this.support = entity;
    }
}
