/// <summary>
/// The platforms the updater keeps separate data folders for.
/// </summary>
public enum UpdateTarget
{
    Android,
    iPhone,
    WP8,
    Web,
    Windows
}
