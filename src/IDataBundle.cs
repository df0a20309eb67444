using Assets._Network.Codes;

/// <summary>
/// A named set of values shared by the game master with every client (DataBundle on clients,
/// DataBundleSender on the game master).
/// </summary>
public interface IDataBundle
{
    void setValue<T>(BundleProperty key, T value) where T : class;
}
