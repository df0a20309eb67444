namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// What a shop purchase buys; the server takes it by name.
    /// </summary>
    public enum ProductType
    {
        Hero,
        Skin,
        InventoryPage
    }
}
