namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The chest of a match reward: whether it rolled, and what: an item, or an inventory
    /// expander (a new page).
    /// </summary>
    public class MysteriousChest
    {
        public bool IsRolled { get; set; }

        public Item ItemRolled { get; set; }

        public bool InventoryExpanderRolled { get; set; }
    }
}
