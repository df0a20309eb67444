/*
 * Builds a floating item tooltip in the inventory UI and places it next to the dragged item. Show
 * starts a coroutine that, at the end of the frame, shows a full-screen shadow whose click hides
 * the tooltip. The coroutine then fills the name, weight or hero, tier, icon and rich-text
 * description labels from an Item, and moves the tooltip beside the dragged item's control. The
 * static helpers SetItemName, SetItemDescription, RichTextStatsList and GetEquipmentItemModifier
 * are public, so other screens can put the same name and stat text into their own labels. Modifier
 * data is looked up by id in InitDataManager's out-game modifier list, and Tier2 items scale each
 * modifier value by the shared rarityMultiplier.
 */
using System;
using System.Collections;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Common.Dictionary;
using UnityEngine;
using Assets._OutGame;
using Assets._Common;
using Assets._Manager;

/// <summary>
/// Needs a dfControl on the same GameObject; Awake caches it as the root control that SetActive
/// moves and shows and that Hide hides.
/// </summary>
public class InventoryItemTooltip : MonoBehaviour
{
    public dfLabel labelTier;
    public dfLabel labelWeight;
    public dfLabel labelName;
    public dfRichTextLabel description;
    public dfLabel labelIncompatible;
    public dfTextureSprite iconTexture;
    public dfSprite fullScreenShadow;

    /// <summary>
    /// Static, so one value is shared by every tooltip and by the static description helpers; a
    /// Tier2 item's modifier values are multiplied by it, e.g. a per-level value of 4 is shown as 6
    /// at 1.5.
    /// </summary>
    public static float rarityMultiplier = 1.5f;

    private dfControl control;

    /// <summary>
    /// Static, so each Awake overwrites these for all instances with the current UIColors top
    /// colours.
    /// </summary>
    private static Color SetTierColor;
    private static Color GoldTierColor;
    private static Color SilverTierColor;
    private static Color SteelTierColor;

    /// <summary>
    /// Found by scene search on the first show; its Control is the common parent in which the
    /// tooltip and the dragged item are compared.
    /// </summary>
    private InventoryCommonDrag dragParentControl;
    /// <summary>
    /// Set true at the end of SetActive and false in Hide.
    /// </summary>
    private bool isActive;

    private void Awake()
    {
        if (control == null)
        {
            control = GetComponent<dfControl>();
        }

        SetTierColor = Singleton<UIColors>.instance.SetTierTopColor;
        GoldTierColor = Singleton<UIColors>.instance.GoldTierTopColor;
        SilverTierColor = Singleton<UIColors>.instance.SilverTierTopColor;
        SteelTierColor = Singleton<UIColors>.instance.SteelTierTopColor;
    }

    /// <summary>
    /// Returns at once; the labels are filled and the tooltip appears only at the end of the
    /// current frame, so IsVisible stays false until then.
    /// </summary>
    public void Show(Item item, InventoryDragableItem dragableItem, EnergyType energyType = EnergyType.Mana)
    {
        StartCoroutine(SetActive(item, dragableItem, energyType));
    }

    private IEnumerator SetActive(Item item, InventoryDragableItem dragableItem, EnergyType energyType = EnergyType.Mana)
    {
        // Defers all of the setup to the end of the current frame, after this frame's UI updates
        // have run.
        yield return new WaitForEndOfFrame();
        fullScreenShadow.Show();
        // Subscribed on every show and removed in Hide and OnDestroy, so a click anywhere on the
        // shadow closes the tooltip.
        fullScreenShadow.Click += ShadowClick;
        if(dragParentControl == null)
        {
            dragParentControl = FindObjectOfType<InventoryCommonDrag>();
        }
        
        SetUpTextureIcon(item);
        SetItemName(item, labelName);
        Singleton<UIColors>.instance.SetUpLabelGradient(item, labelName);
        Singleton<UIColors>.instance.SetUpLabelGradient(item, labelTier);
         
        // Items without a hero id show their kind (bomb or potion) or their weight class; items
        // bound to a hero show that hero's localized name instead.
        if (string.IsNullOrEmpty(item.HeroDefId))
        {
            if (item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Bomb)
                labelWeight.Text = LanguageManager.GetLocalizedString("Bomb");
            else if (item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Potion)
                labelWeight.Text = LanguageManager.GetLocalizedString("Potion");
            else switch (item.ItemWeight)
                {
                    // None blanks the label; weight values not listed here fall to the default
                    // branch, which uses the enum name itself as the localization key.
                    case EquipmentItemWeight.None:
                        labelWeight.Text = string.Empty;
                        break;
                    case EquipmentItemWeight.Hard:
                        labelWeight.Text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.INVENTORY_WEIGHT_HEAVY);
                        break;
                    case EquipmentItemWeight.Light:
                        labelWeight.Text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.INVENTORY_WEIGHT_LIGHT);
                        break;
                    case EquipmentItemWeight.Medium:
                        labelWeight.Text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.INVENTORY_WEIGHT_MEDIUM);
                        break;
                    case EquipmentItemWeight.LightNMedium:
                        labelWeight.Text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.INVENTORY_WEIGHT_LIGHT_N_MEDIUM);
                        break;
                    case EquipmentItemWeight.MediumNHard:
                        labelWeight.Text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.INVENTORY_WEIGHT_MEDIUM_N_HEAVY);
                        break;
                    default:
                        labelWeight.Text = LanguageManager.GetLocalizedString(item.ItemWeight.ToString());
                        break;
                }

        }
        else
        {
            var currentHeroInitValues = InitDataManager.instance.GetHeroInitValuesByName(item.HeroDefId);
            // If the hero is unknown, the failure is only logged, and labelWeight keeps whatever
            // text the previous show left in it.
            if (currentHeroInitValues != null)
            {
                labelWeight.Text = currentHeroInitValues.LocalizedEntityName;
            }
            else
            {
                Debug.Log("There is no character with DefId = " + item.HeroDefId);
            }
        }

        SetItemDescription(item, description, energyType);

        // Tier values not listed here leave labelTier with its previous text; Tier2 reads as the
        // Tier3 string when the item is bound to a hero.
        switch (item.ProficiencyTier)
        {
            case EquipmentItemProficiencyTier.Tier0:
                labelTier.Text = string.Empty;
                break;
            case EquipmentItemProficiencyTier.Tier1:
                labelTier.Text = LanguageManager.GetLocalizedString(LocalizationKey.INVENTORY_TIER1);
                break;
            case EquipmentItemProficiencyTier.Tier2:
                if (item.HeroDefId.IsEmptyOrNull())
                {
                    labelTier.Text = LanguageManager.GetLocalizedString(LocalizationKey.INVENTORY_TIER2);
                }
                else
                {
                    labelTier.Text = LanguageManager.GetLocalizedString(LocalizationKey.INVENTORY_TIER3);
                }

                break;
            case EquipmentItemProficiencyTier.Tier3:
                labelTier.Text = LanguageManager.GetLocalizedString(LocalizationKey.INVENTORY_TIER3);
                break;
        }

        // The dragged item's control is moved under the drag parent only for measuring, so its
        // Position is relative to the same parent as the tooltip; it is put back under its
        // original parent further down.
        var dragableItemControl = dragableItem.GetComponent<dfControl>();
        var dragableItemControlParent = dragableItemControl.Parent;
        dragableItemControlParent.RemoveControl(dragableItemControl);

        dragParentControl.Control.AddControl(dragableItemControl);

        if (control.Parent != dragParentControl)
        {
            control.Parent.RemoveControl(control);
            dragParentControl.Control.AddControl(control);
        }

        // Centres the tooltip horizontally on the item and offsets it vertically by half the
        // height difference; e.g. a 400-wide tooltip over a 100-wide item at x 300 lands at x =
        // 300 - 150 = 150.
        control.Position = new Vector2(dragableItemControl.Position.x - (control.Width - dragableItemControl.Width) / 2, dragableItemControl.Position.y + (control.Height - dragableItemControl.Height) / 2);
        
        // Keeps x within 0 to MaximumSize.x - Size.x, so MaximumSize.x serves as the usable width.
        if (control.Position.x < 0) {
            control.Position = new Vector2(0, control.Position.y);
        }
        else if (control.Position.x + control.Size.x > control.MaximumSize.x) {
            control.Position = new Vector2(control.MaximumSize.x - control.Size.x, control.Position.y);
        }
        
	    // Clamps so Position.y is never less than -610 in the drag parent's coordinates.
	    if (control.Position.y < -610) {
		    control.Position = new Vector2(control.Position.x, -610);
	    }
		
		
        // Returns the dragged item to its original parent now that the tooltip has been placed
        // relative to it.
        dragParentControl.Control.RemoveControl(dragableItemControl);
        dragableItemControlParent.AddControl(dragableItemControl);

        control.Show();
        labelIncompatible.IsVisible = !dragableItem.IsCompatible;
        isActive = true;
    }

    private void ShadowClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Hide();
    }

    /// <summary>
    /// Weapons get a narrow 160x250 icon, armor 240x250, and every other type a 240x240 square.
    /// </summary>
    private void SetUpTextureIcon(Item item)
    {
        iconTexture.Texture = item.Texture;
        Singleton<UIColors>.instance.SetupIconTint(item, iconTexture);
        switch (item.ItemType)
        {
            case EquipmentItemType.Weapon:
                iconTexture.Size = new Vector2(160, 250);
                break;
            case EquipmentItemType.Armor:
                iconTexture.Size = new Vector2(240, 250);
                break;
            default:
                iconTexture.Size = new Vector2(240, 240);
                break;
        }
    }

    /// <summary>
    /// Builds the name as prefixes, then base name, then suffix. Each known prefix modifier name is
    /// added once with a trailing space, so two prefixes both named Sharp on a Sword give "Sharp
    /// Sword". Unknown or unnamed modifiers are skipped.
    /// </summary>
    public static void SetItemName(Item item, dfLabel label)
    {

        label.Text = item.ItemName;

        string prefxName = string.Empty;

        foreach (string modifierDefId in item.PrefixName)
        {
            var modifier = GetEquipmentItemModifier(modifierDefId);

            if (modifier == null || modifier.Name==null)
            {
                continue;
            }

            // A substring check on the text built so far, so a name contained in an earlier name
            // is also dropped.
            if (prefxName.Contains(modifier.Name))
                continue;

            prefxName += modifier.Name+ " ";
        }

        label.Text = prefxName + label.Text;

        // A suffix id with no matching modifier is left off the name without any log.
        if (!string.IsNullOrEmpty(item.SuffixName))
        {
            var modifier = GetEquipmentItemModifier(item.SuffixName);
            if (modifier != null)
            {
                label.Text = label.Text + " " + modifier.Name;
            }
        }
    }

    /// <summary>
    /// Assembles rich text in this order: the item description (if any), the non-zero stats from
    /// RichTextStatsList, the skill text for bombs and potions, one green per-level line per prefix
    /// modifier, and one for the suffix. It then trims and wraps the result.
    /// </summary>
    public static void SetItemDescription(Item item, dfRichTextLabel label, EnergyType energyType = EnergyType.Mana)
    {
        string description = string.Empty;

        description = RichTextStatsList(item.Statistics, true);

        if (!item.Description.IsEmptyOrNull())
        {
            // Opens a paragraph here; the prefixing step further down checks for this <p> so it
            // does not add a second one.
            description = "<p><span style=\"color:#FFFFFF\">" + item.Description + "<br/>" + description;
        }

        if (item.ItemType == EquipmentItemType.Bomb || item.ItemType == EquipmentItemType.Potion)
        {
            var skillData = InitDataManager.instance.GetSkillByName(item.SkillId);
            if (skillData != null)
            {
                description += skillData.ToString(OutGameDisplayType.Lobby, item.ItemType);
            }
        }
     

        float current_multiplier = 0f;

        // Exactly two identical prefixes are shown as one line with double the value instead of
        // two lines; e.g. a per-level value of 3 on a Tier2 item shows 3 * 2 * 1.5 = 9.
        if (item.PrefixName.Count == 2 && !item.PrefixName[0].IsEmptyOrNull() && item.PrefixName[0] == item.PrefixName[1])
        {

            var modifier = GetEquipmentItemModifier(item.PrefixName[0]);

            if (modifier != null)
            {
                var iconForStatistic = GetIconForStatistic(modifier.PerLevelStatistic.Type, energyType);
                var labelForStatistic = GetLabelForStatistic(modifier.PerLevelStatistic, energyType);

                var item_multiplier = item.ProficiencyTier == EquipmentItemProficiencyTier.Tier2 ? rarityMultiplier : 1.0f;
                current_multiplier = modifier.PerLevelStatistic.Value * 2.0f * item_multiplier;

                description += ("<img src=\"" + iconForStatistic + "\"/> " + labelForStatistic + ": <font color=green>" + Statistic.ValueToString(current_multiplier, 0, modifier.PerLevelStatistic.Type, StatisticDisplayType.Increase) + "</font> " + LanguageManager.GetLocalizedString(LocalizationKey.PER_LEVEL) + "<br/>");
            }
        }
        else
        {
            // Otherwise each prefix gets its own line; missing modifier data is logged and that
            // prefix is skipped.
            foreach (string modifierDefId in item.PrefixName)
            {
                var modifier = GetEquipmentItemModifier(modifierDefId);
                if (modifier == null)
                {
                    Debug.LogWarning("No prefix data: " + modifierDefId);
                    continue;
                }

                var iconForStatistic = GetIconForStatistic(modifier.PerLevelStatistic.Type, energyType);
                var labelForStatistic = GetLabelForStatistic(modifier.PerLevelStatistic, energyType);

                var item_multiplier = item.ProficiencyTier == EquipmentItemProficiencyTier.Tier2 ? rarityMultiplier : 1.0f;
                current_multiplier = modifier.PerLevelStatistic.Value * item_multiplier;

                description += ("<img src=\"" + iconForStatistic + "\"/> " + labelForStatistic + ": <font color=green>" + Statistic.ValueToString(current_multiplier, 0, modifier.PerLevelStatistic.Type, StatisticDisplayType.Increase) + "</font> " + LanguageManager.GetLocalizedString(LocalizationKey.PER_LEVEL) + "<br/>");
            }
        }

        if (!string.IsNullOrEmpty(item.SuffixName))
        {
            var modifier = GetEquipmentItemModifier(item.SuffixName);
            if (modifier == null)
            {
                Debug.LogWarning("No suffix data: " + item.SuffixName);
            }
            else
            {
                var iconForStatistic = GetIconForStatistic(modifier.PerLevelStatistic.Type, energyType);
                var labelForStatistic = GetLabelForStatistic(modifier.PerLevelStatistic, energyType);
                var item_multiplier = item.ProficiencyTier == EquipmentItemProficiencyTier.Tier2 ? rarityMultiplier : 1.0f;
                current_multiplier = modifier.PerLevelStatistic.Value * item_multiplier;

                description += ("<img src=\"" + iconForStatistic + "\"/> " + labelForStatistic + ": <font color=green>" + Statistic.ValueToString(current_multiplier, 0, modifier.PerLevelStatistic.Type, StatisticDisplayType.Increase) + "</font> " + LanguageManager.GetLocalizedString(LocalizationKey.PER_LEVEL) + "<br/>");
            }
        }

        // Drops the final <br/> so the text does not end on a blank line; only the last occurrence
        // is cut.
        if (description.EndsWith("<br/>", StringComparison.OrdinalIgnoreCase))
        {
            description = description.Substring(0, description.LastIndexOf("<br/>", StringComparison.OrdinalIgnoreCase));
        }

        // Adds <p> only when the description branch did not already supply one; the leading space
        // is added in both cases.
        description = (description.StartsWith("<p>", StringComparison.OrdinalIgnoreCase) ? " " : " <p>") + description;

        if (description.EndsWith("</p>", StringComparison.OrdinalIgnoreCase))
        {
            // Remove(5 + (Length - 9)) equals Remove(Length - 4), which cuts the trailing four
            // characters, the closing </p>.
            description = description.Remove(5 + (description.Length - 9));
        }

        description += "<br> ";


        label.Text = description;
    }

    /// <summary>
    /// Uses the statistic enum name as the image source. Only Mana and ManaRegen switch to focus or
    /// stamina icons for heroes with those energy types; every other listed energy type keeps the
    /// mana icons.
    /// </summary>
    private static string GetIconForStatistic(StatisticType statisticType, EnergyType energyType)
    {
        string iconForStatistic = statisticType.ToString();

        if (statisticType == StatisticType.Mana)
        {
            switch (energyType)
            {
                case EnergyType.Mana:
                case EnergyType.Leadership:
                case EnergyType.None:
                case EnergyType.Life:
                case EnergyType.Rage:
                    iconForStatistic = StatisticType.Mana.ToString();
                    break;
                case EnergyType.Focus:
                    iconForStatistic = "focus";
                    break;
                case EnergyType.Stamina:
                    iconForStatistic = "stamina";
                    break;
            }
        }
        else if (statisticType == StatisticType.ManaRegen)
        {
            switch (energyType)
            {
                case EnergyType.Mana:
                case EnergyType.Leadership:
                case EnergyType.None:
                case EnergyType.Life:
                case EnergyType.Rage:
                    iconForStatistic = StatisticType.ManaRegen.ToString();
                    break;
                case EnergyType.Focus:
                    iconForStatistic = "focus-regen";
                    break;
                case EnergyType.Stamina:
                    iconForStatistic = "stamina-regen";
                    break;
            }
        }

        return iconForStatistic;
    }

    private static string GetLabelForStatistic(Statistic statistic, EnergyType energyType)
    {
        return statistic.TypeToString(energyType);
    }

    /// <summary>
    /// Overload for EquipmentItem: null clears the label. Only bombs and potions get their
    /// description, preferring the localized one, placed ahead of the stat list. No modifier lines
    /// are added here.
    /// </summary>
    public static void SetItemDescription(EquipmentItem item, dfRichTextLabel label)
    {
        if (item == null)
        {
            label.Text = string.Empty;
        }
        else
        {
            string description = string.Empty;

            description = RichTextStatsList(item.Statistics, true);
            if (item.ItemType == EquipmentItemType.Bomb || item.ItemType == EquipmentItemType.Potion)
            {
                description = (!item.LocalizedDescription.IsEmptyOrNull() ? item.LocalizedDescription : item.Description) + "<br/>" + description;
            }
            label.Text = description;
        }
    }

    /// <summary>
    /// Linear search over every loaded modifier; the first one with a matching id wins, and null is
    /// returned when none match.
    /// </summary>
    public static EquipmentItemModifier GetEquipmentItemModifier(string modifierDefId)
    {
        foreach (var modifier in InitDataManager.instance.OutGameEquipmentItemModifiers)
        {
            if (modifier.ModifierDefId == modifierDefId)
            {
                return modifier;
            }
        }
        return null;
    }

    /// <summary>
    /// Unsubscribes so the shadow no longer calls into this tooltip after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        fullScreenShadow.Click -= ShadowClick;
    }

    /// <summary>
    /// Hides both controls and drops the shadow click handler; calling it while already hidden does
    /// no harm.
    /// </summary>
    public void Hide()
    {
        control.Hide();
        fullScreenShadow.Hide();
        fullScreenShadow.Click -= ShadowClick;
        isActive = false;
    }

    /// <summary>
    /// Reflects the root control, so it is false between Show and the end of that frame.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return control.IsVisible;
        }
    }


    /// <summary>
    /// True once the description has been scrolled down from the top.
    /// </summary>
    public bool ShouldGradientUpBeVisible {
        get {
            return description.ScrollPosition.y != 0; }
    }

    /// <summary>
    /// True until the scroll position reaches the bottom, where it equals ContentSize minus the
    /// visible Size on y.
    /// </summary>
    public bool ShouldGradientDownBeVisible {
        get {
            return description.ScrollPosition.y != (description.ContentSize - description.Size).y; }
    }

    /// <summary>
    /// Walks every StatisticType value in enum order and writes one line per non-zero statistic:
    /// green for positive values, red for negative ones, each with the per-level suffix. Zero
    /// statistics are skipped, and when isColorised is false nothing is written, so the result is
    /// empty.
    /// </summary>
    public static string RichTextStatsList(Statistics newStatistics, bool isColorised)
    {
        string statisticList = string.Empty;

        var baseStats = new Statistics();
        baseStats.Initialize();

        var statisticTypes = Enum.GetValues(typeof(StatisticType));
        foreach (StatisticType statisticType in statisticTypes)
        {
            var finalStatistic = newStatistics.GetStatistic(statisticType);

            if (finalStatistic.Value > 0 && isColorised == true)
            {
                statisticList += ("<img src=\"" + statisticType.ToString() + "\"/> " + finalStatistic.TypeToString(EnergyType.Mana) + ": <font color=green>" + Statistic.ValueToString(finalStatistic.Value, 0, statisticType, StatisticDisplayType.Increase) + "</font> " + LanguageManager.GetLocalizedString(LocalizationKey.PER_LEVEL)+"<br/>");
            }
            else if (finalStatistic.Value < 0 && isColorised == true)
            {
                statisticList += ("<img src=\"" + statisticType.ToString() + "\"/> " + finalStatistic.TypeToString(EnergyType.Mana) + ": <font color=red>" + Statistic.ValueToString(finalStatistic.Value, 0, statisticType, StatisticDisplayType.Increase) + "</font> " + LanguageManager.GetLocalizedString(LocalizationKey.PER_LEVEL)+"<br/>");
            }

        }

        return statisticList;
    }
}
