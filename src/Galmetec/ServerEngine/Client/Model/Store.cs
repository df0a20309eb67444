namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// Where a purchase is paid: with reagents in the game, or in the Google Play store.
    /// </summary>
    public enum Store
    {
        InGameStore,
        GooglePlayStore
    }
}
