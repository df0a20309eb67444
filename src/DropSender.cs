/*
 * Replicates a drop through the entity sender base. It keeps no typed reference and offers either
 * a default of 0.3 or a send interval chosen by the caller.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network.Sender.BasicEntity;

internal class DropSender : Assets._Network.Sender.BasicEntity.EntitySender, Assets._Controllable.BasicEntity.IEntityControllable, IDropControllable
{
    /// <summary>
    /// Initialize drop sender
    /// </summary>
    /// <param name="entity">drop</param>
    public DropSender(Entity entity)
        : base(entity, 0.3f)
    {
    }
    public DropSender(Entity entity, float sendInterval)
        : base(entity, sendInterval)
    {
    }
}
