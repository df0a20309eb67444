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
/// Chooses the game quality: the one the player forced in the settings ("ForceQuality"), else the
/// one computed for the device at the first start (kept under QualityKey). Also keeps the screen
/// resolution at the dpi the player chose ("lastDpi").
/// </summary>
public class QualityManager : Singleton<QualityManager>
{
    public const string QualityKey = "Quality";
    public const string ForceQualityKey = "ForceQuality";
    public const string LastDpiKey = "lastDpi";
    // Widest rendering the calculated dpi allows.
    const int MaxCalculatedWidth = 1920;

    private static int startScreenWidth;
    private static int startScreenHeight;

    /// <summary>
    /// The screen's width before any SetDpi; the current width until a QualityManager woke.
    /// </summary>
    public static int StartScreenWidth
    {
        get { return startScreenWidth > 0 ? startScreenWidth : Screen.width; }
    }

    public static int StartScreenHeight
    {
        get { return startScreenHeight > 0 ? startScreenHeight : Screen.height; }
    }

    public bool Inited { get; private set; }
    public Quality GameQuality { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        if (startScreenWidth == 0)
        {
            startScreenWidth = Screen.width;
            startScreenHeight = Screen.height;
        }
    }

    void Start()
    {
        if (!PlayerPrefs.HasKey(QualityKey))
        {
            PlayerPrefs.SetInt(QualityKey, (int)QualityCalculator.CalcQualityForCurrentDevice());
            PlayerPrefs.Save();
        }
        ReComputeQuality();
        if (PlayerPrefs.HasKey(LastDpiKey))
            SetDpi(PlayerPrefs.GetInt(LastDpiKey));
        Inited = true;
    }

    /// <summary>
    /// The quality computed for this device at the first start; false when none is saved.
    /// </summary>
    public bool GetLastQuality(ref Quality quality)
    {
        if (!PlayerPrefs.HasKey(QualityKey))
            return false;
        quality = (Quality)PlayerPrefs.GetInt(QualityKey);
        return true;
    }

    public void ReComputeQuality()
    {
        Quality quality = QualityCalculator.CalcQualityForCurrentDevice();
        if (PlayerPrefs.HasKey(ForceQualityKey))
            quality = (Quality)PlayerPrefs.GetInt(ForceQualityKey);
        else
            GetLastQuality(ref quality);
        GameQuality = quality;
        QualitySettings.SetQualityLevel((int)quality);
    }

    /// <summary>
    /// The asset set a quality needs, by the rule UpdateManager uses: Hi from Xhi up, else Lo.
    /// </summary>
    public static Quality CalcAssetQuality(Quality quality)
    {
        return quality >= Quality.Xhi ? Quality.Hi : Quality.Lo;
    }

    /// <summary>
    /// The native dpi, lowered when the start resolution is wider than MaxCalculatedWidth.
    /// </summary>
    public float GetCalculatedDpi()
    {
        if (StartScreenWidth <= MaxCalculatedWidth)
            return Screen.dpi;
        return Screen.dpi * MaxCalculatedWidth / StartScreenWidth;
    }

    /// <summary>
    /// Renders at the start resolution scaled by dpi / native dpi.
    /// </summary>
    public void SetDpi(int dpi)
    {
        if (dpi <= 0 || Screen.dpi <= 0)
            return;
        float scale = Mathf.Min(1f, dpi / Screen.dpi);
        Screen.SetResolution((int)(StartScreenWidth * scale), (int)(StartScreenHeight * scale), Screen.fullScreen);
    }

    public void SaveLastDpi(int dpi)
    {
        PlayerPrefs.SetInt(LastDpiKey, dpi);
        PlayerPrefs.Save();
    }
}
