/// <summary>
/// Presence of a friend as the friends list shows it.
/// </summary>
public enum XmppStatus
{
    Online,
    Playing,
    Offline
}
