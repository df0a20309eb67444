/// <summary>
/// Settings of the game backend's service connection. InjectedUrl is the address the update
/// manager reads from the version file for LAN client testing; empty for production.
/// </summary>
public static class ServiceSettings
{
    public static string InjectedUrl;
}
