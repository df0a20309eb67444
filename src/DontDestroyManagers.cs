/// <summary>
/// Holds the updater's managers across the load of the first scenes; UpdateManager destroys it
/// before loading main.
/// </summary>
public class DontDestroyManagers : Singleton<DontDestroyManagers>
{
}
