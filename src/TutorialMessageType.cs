/// <summary>
/// How a tutorial message goes away: by itself (Auto), only when closed for good (PermHide), or
/// either way (HideNPermHide).
/// </summary>
public enum TutorialMessageType
{
    Auto,
    PermHide,
    HideNPermHide
}
