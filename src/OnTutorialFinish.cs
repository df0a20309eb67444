/// <summary>
/// Raised when a tutorial ends; dontShowAgain tells whether the player asked not to see it again.
/// </summary>
public delegate void OnTutorialFinish(Tutorial tutorial, bool dontShowAgain);
