using System.Globalization;
using System.Threading;

/// <summary>
/// Sets the locale the game formats and parses numbers and dates in, so data reads the same on
/// every device.
/// </summary>
public static class LocManager
{
    public static void InitLocation(LoactionType location)
    {
        CultureInfo culture = new CultureInfo(CultureName(location));
        CultureInfo.DefaultThreadCurrentCulture = culture;
        Thread.CurrentThread.CurrentCulture = culture;
    }

    private static string CultureName(LoactionType location)
    {
        switch (location)
        {
            case LoactionType.eng_GB:
            default:
                return "en-GB";
        }
    }
}
