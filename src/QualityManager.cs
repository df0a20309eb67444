using UnityEngine;

/// <summary>
/// Quality levels from the lowest; UpdateManager takes Xhi and above for the high-quality assets.
/// </summary>
public enum Quality
{
    Lo,
    Hi,
    VeryHi,
    Xhi,
    Best
}

/// <summary>
/// Chooses the game quality once at start: the last one the player saved, else one from the
/// screen's size.
/// </summary>
public class QualityManager : Singleton<QualityManager>
{
    public const string QualityKey = "Quality";

    public bool Inited { get; private set; }
    public Quality GameQuality { get; private set; }

    void Start()
    {
        if (PlayerPrefs.HasKey(QualityKey))
            GameQuality = (Quality)PlayerPrefs.GetInt(QualityKey);
        else
            GameQuality = Screen.width * Screen.height >= 1280 * 720 ? Quality.Xhi : Quality.Hi;
        Inited = true;
    }
}
