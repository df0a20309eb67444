using UnityEngine;

/// <summary>
/// The quality the device's screen suggests when the player saved none: Xhi from 1280x720 pixels
/// up, else Hi, the same rule QualityManager uses at start.
/// </summary>
public static class QualityCalculator
{
    public static Quality CalcQualityForCurrentDevice()
    {
        return Screen.width * Screen.height >= 1280 * 720 ? Quality.Xhi : Quality.Hi;
    }
}
