/// <summary>
/// The sign-in service of the device: Game Center on iOS, Google Play games on Android, none
/// elsewhere.
/// </summary>
public enum SocialPlatform
{
    None,
    GameCenter,
    GooglePlayGameServices
}
