/*
 * Holds inspector-set colors and mask textures for item display, reachable through its Singleton
 * base. SetUpLabelGradient picks a top and bottom label color from the item's proficiency tier.
 * The tint methods write the item's texture and a mask texture into the sprite's material and set
 * the sprite color: white for a normal or suffix tint, and grey with no mask for an incompatible
 * item.
 */
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

public class UIColors : Singleton<UIColors>
{
    public Color SetTierTopColor;
    public Color SetTierBottomColor;

    public Color GoldTierTopColor;
    public Color GoldTierBottomColor;

    public Color SilverTierTopColor;
    public Color SilverTierBottomColor;

    public Color SteelTierTopColor;
    public Color SteelTierBottomColor;

    public Color SuffixOfEarthColor;
    public Texture2D OfEarthMapTexture;

    public Color SuffixOfWaterColor;
    public Texture2D OfWaterMapTexture;

    public Color SuffixOfAirColor;
    public Texture2D OfAirMapTexture;

    public Color SuffixOfThunderColor;
    public Texture2D OfThunderMapTexture;

    public Color SuffixOfFireColor;
    public Texture2D OfFireMapTexture;

    /// <summary>
    /// Names of the material properties that receive the main and mask textures; SetupIconTint does
    /// nothing unless the material has both.
    /// </summary>
    public string MainTexturePropertyName = "_MainTex";
    public string MaskTexturePropertyName = "_Mask";

    /// <summary>
    /// Grey is used for incompatible items and white for every other tint.
    /// </summary>
    private static Color32 IncompatibleColor = new Color32(99, 99, 99, 255);
    private static Color32 CompatibleColor = new Color32(255, 255, 255, 255);

    public void SetUpLabelGradient(Item item, dfLabel label)
    {
        var colorTopTier = new Color32();
        var colorBottomTier = new Color32();

        // Tier2 uses the gold colors for random items and the set colors otherwise, the same as
        // Tier3. Any other tier throws ArgumentOutOfRangeException before the label is changed.
        switch (item.ProficiencyTier)
        {
            case EquipmentItemProficiencyTier.Tier0:
                colorTopTier = SteelTierTopColor;
                colorBottomTier = SteelTierBottomColor;
                break;
            case EquipmentItemProficiencyTier.Tier1:
                colorTopTier = SilverTierTopColor;
                colorBottomTier = SilverTierBottomColor;
                break;
            case EquipmentItemProficiencyTier.Tier2:
                if (item.IsRandom)
                {
                    colorTopTier = GoldTierTopColor;
                    colorBottomTier = GoldTierBottomColor;
                }
                else
                {
                    colorTopTier = SetTierTopColor;
                    colorBottomTier = SetTierBottomColor;
                }
                break;
            case EquipmentItemProficiencyTier.Tier3:
                colorTopTier = SetTierTopColor;
                colorBottomTier = SetTierBottomColor;
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }

        label.Color = colorTopTier;
        label.BottomColor = colorBottomTier;
    }

    public void SetupIconTint(Item item, dfTextureSprite sprite)
    {
        // Logs a warning and leaves the sprite unchanged if the item or sprite is null or the
        // material lacks either texture property.
        if (item == null || sprite == null || !sprite.Material.HasProperty(MainTexturePropertyName) || !sprite.Material.HasProperty(MaskTexturePropertyName))
        {
            Debug.LogWarning("Couldn't tint item!");
            return;
        }

        // The mask defaults to the item's own texture, so an item whose suffix matches no case is
        // drawn the same way as with ClearTint.
        var maskTexture = item.Texture;

        switch (item.SuffixType)
        {
            case SuffixType.ofAir:
                maskTexture = OfAirMapTexture;
                break;
            case SuffixType.ofEarth:
                maskTexture = OfEarthMapTexture;
                break;
            case SuffixType.ofFire:
                maskTexture = OfFireMapTexture;
                break;
            case SuffixType.ofThunder:
                maskTexture = OfThunderMapTexture;
                break;
            case SuffixType.ofWater:
                maskTexture = OfWaterMapTexture;
                break;
        }

        SetTint(sprite, item.Texture, maskTexture);
    }

    public void ClearTint(Item item, dfTextureSprite sprite)
    {
        // Uses the item's texture as both main and mask, with the white color.
        SetTint(sprite, item.Texture, item.Texture);
    }

    public void SetIncompatibleTint(Item item, dfTextureSprite sprite)
    {
        sprite.Material.SetTexture(MainTexturePropertyName, item.Texture);
        // The mask is set to null and the sprite is colored grey.
        sprite.Material.SetTexture(MaskTexturePropertyName, null);
        sprite.Color = IncompatibleColor;
    }

    private void SetTint(dfTextureSprite sprite, Texture mainTexture, Texture maskTexture)
    {
        sprite.Material.SetTexture(MainTexturePropertyName, mainTexture);
        sprite.Material.SetTexture(MaskTexturePropertyName, maskTexture);
        sprite.Color = CompatibleColor;
    }

    /// <summary>
    /// A compatible item gets ClearTint, not its suffix tint from SetupIconTint.
    /// </summary>
    public void SetCompatibilityTint(Item item, bool isCompatible, dfTextureSprite sprite)
    {
        if(isCompatible)
        {
            ClearTint(item, sprite);
        }
        else
        {
            SetIncompatibleTint(item, sprite);
        }
    }
}
