namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The element of an item's suffix modifier.
    /// </summary>
    public enum SuffixType
    {
        None,
        ofAir,
        ofEarth,
        ofFire,
        ofThunder,
        ofWater
    }
}
