/*
 * Gives each energy type a fixed colour and lets callers dim or brighten it: GetColor32 takes the
 * base colour from GetBaseColor and multiplies its red, green and blue by the factor.
 */
using UnityEngine;

/// <summary>
/// The colour of each energy type, for energy bars and cost icons. GetColor32 scales the colour
/// by a brightness factor (1 keeps it); alpha stays opaque.
/// </summary>
public static class EnergyColors
{
    public static readonly Color32 Mana = new Color32(40, 110, 255, 255);
    public static readonly Color32 Energy = new Color32(255, 220, 40, 255);
    public static readonly Color32 Rage = new Color32(210, 30, 30, 255);
    public static readonly Color32 Focus = new Color32(255, 150, 20, 255);
    public static readonly Color32 Stamina = new Color32(40, 190, 70, 255);
    public static readonly Color32 Leadership = new Color32(160, 70, 220, 255);
    public static readonly Color32 Life = new Color32(60, 220, 60, 255);
    public static readonly Color32 None = new Color32(255, 255, 255, 255);

    public static Color32 GetColor32(EnergyType type, float brightness = 1f)
    {
        Color32 color = GetBaseColor(type);
        // Each channel is rounded and clamped to 0 to 255, so a brightness of 0.5 turns Mana (40,
        // 110, 255) into (20, 55, 128), and 2 turns it into (80, 220, 255).
        return new Color32(
            (byte)Mathf.Clamp((int)System.Math.Round(color.r * brightness), 0, 255),
            (byte)Mathf.Clamp((int)System.Math.Round(color.g * brightness), 0, 255),
            (byte)Mathf.Clamp((int)System.Math.Round(color.b * brightness), 0, 255),
            color.a);
    }

    private static Color32 GetBaseColor(EnergyType type)
    {
        switch (type)
        {
            case EnergyType.Mana:
                return Mana;
            case EnergyType.Energy:
                return Energy;
            case EnergyType.Rage:
                return Rage;
            case EnergyType.Focus:
                return Focus;
            case EnergyType.Stamina:
                return Stamina;
            case EnergyType.Leadership:
                return Leadership;
            case EnergyType.Life:
                return Life;
            default:
                // A value without a case of its own, such as EnergyType.None or a cast number
                // outside the enum, gets white.
                return None;
        }
    }
}
