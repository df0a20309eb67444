using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Menu.Profile;
using Assets._Common;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

/// <summary>
/// The profile menu of the menu layout: the list of heroes and a hero's page (UICharacterMenu)
/// with its pages: equipment and inventory, crafting, skills, proficiencies and mutations. The
/// equipment's drag and drop finds its places by their rectangles on the screen, so these views
/// are placed: the hero's drop area, the slots, the inventory grid (8 x 7 cells of 50 pixels) with
/// its page ribbons, and the salvage ribbon, apart from one another.
/// </summary>
public static partial class ProgramStart
{
    /// <summary>The item types that have a slot on the hero, and where each slot lies.</summary>
    static readonly KeyValuePair<EquipmentItemType, Rect>[] EquipmentSlots =
    {
        new KeyValuePair<EquipmentItemType, Rect>(EquipmentItemType.Armor, new Rect(360, 100, 110, 110)),
        new KeyValuePair<EquipmentItemType, Rect>(EquipmentItemType.Weapon, new Rect(360, 240, 110, 110)),
        new KeyValuePair<EquipmentItemType, Rect>(EquipmentItemType.Gloves, new Rect(490, 100, 60, 60)),
        new KeyValuePair<EquipmentItemType, Rect>(EquipmentItemType.Belt, new Rect(490, 190, 60, 60)),
        new KeyValuePair<EquipmentItemType, Rect>(EquipmentItemType.Boots, new Rect(490, 280, 60, 60)),
        new KeyValuePair<EquipmentItemType, Rect>(EquipmentItemType.Potion, new Rect(490, 370, 60, 60)),
        new KeyValuePair<EquipmentItemType, Rect>(EquipmentItemType.Bomb, new Rect(490, 460, 60, 60)),
    };

    static UIProfileMenu ProfileMenu(GameObject main)
    {
        var profile = View<UIProfileMenu>(main, "ProfileMenu");
        profile.SectionNavigation = profile.gameObject.AddComponent<UIProfileMenuSectionNavigation>();
        profile.profileCharacterListItem = Prefab<dfButton>("ProfileCharacterListItem", typeof(ProfileCharacterListItem));
        profile.profileCharacterListPlaceholder = Prefab<dfPanel>("ProfileCharacterListPlaceholder", typeof(ProfileCharacterListPlaceholder));

        var character = View<UICharacterMenu>(profile.gameObject, "CharacterMenu");
        character.gameObject.AddComponent<UICharacterMenuSectionNavigation>();
        // What the dragged items and the tooltips are moved under: the whole screen.
        Placed(Control<dfPanel>(character.gameObject, "InventoryDrag"), new Rect(0, 0, 1280, 720)).gameObject.AddComponent<InventoryCommonDrag>();
        character.magicHeroView = new UICharacterViewSettings();
        character.rangeHeroView = new UICharacterViewSettings();
        character.meleeHeroView = new UICharacterViewSettings();
        character.characterStatsPanel = Control<dfPanel>(character.gameObject, "characterStatsPanel");
        character.characterStats = new List<CharacterStatsItem>();
        foreach (StatisticType type in new[] { StatisticType.Damage, StatisticType.Health, StatisticType.AttackSpeed, StatisticType.MovementSpeed,
            StatisticType.Armor, StatisticType.MagicResist, StatisticType.Mana, StatisticType.HealthRegen, StatisticType.ManaRegen,
            StatisticType.Vampirism, StatisticType.AttackRange, StatisticType.AbilityPower, StatisticType.CooldownReduction })
        {
            var stat = View<CharacterStatsItem>(character.characterStatsPanel.gameObject, type.ToString());
            stat.Type = type;
            character.characterStats.Add(stat);
        }

        character.equipmentPanel = EquipmentPage(character.gameObject);
        character.equipmentPanel.CraftingMenu = View<CraftingMenu>(character.gameObject, "CraftingMenu");
        character.skillsPanel = SkillsPage(character.gameObject);
        character.proficienciesPanel = View<ProficienciesMenu>(character.gameObject, "ProficienciesMenu");
        var points = ((ProficienciesMenu)character.proficienciesPanel).proficiencyPointsLabel = Control<dfLabel>(character.proficienciesPanel.gameObject, "proficiencyPointsLabel");
        points.gameObject.AddComponent<ProficiencyLabelBagsPlacement>();
        character.mutuationPanel = View<MutuationMenu>(character.gameObject, "MutuationMenu");
        return profile;
    }

    static EquipmentMenu EquipmentPage(GameObject parent)
    {
        var equipment = View<EquipmentMenu>(parent, "EquipmentMenu");
        GameObject go = equipment.gameObject;
        equipment.defaultSlot = Placed(Control<dfPanel>(go, "defaultSlot"), new Rect(40, 100, 300, 450));
        equipment.Grids = Placed(Control<dfPanel>(go, "Grids"), new Rect(600, 100, 400, 350));
        equipment.Slots = new List<EquipmentSlot> { new EquipmentSlot { ItemType = EquipmentItemType.None, Slot = equipment.Grids } };
        foreach (var place in EquipmentSlots)
        {
            // The item worn lies in the slot's frame, over the slot and its empty mark.
            var frame = Placed(Control<dfPanel>(go, place.Key + "Slot"), place.Value);
            var slot = new EquipmentSlot { ItemType = place.Key, Slot = Control<dfPanel>(frame.gameObject, "Slot"), Mark = Control<dfSprite>(frame.gameObject, "Mark") };
            slot.Slot.Size = slot.Mark.Size = new Vector2(place.Value.width, place.Value.height);
            equipment.Slots.Add(slot);
        }
        equipment.ArmorSlotControl = equipment.Slots[1].Slot.Parent;
        equipment.WeaponSlotControl = equipment.Slots[2].Slot.Parent;

        var ribbons = Placed(Control<dfPanel>(go, "RibbonsContainer"), new Rect(600, 520, 400, 120));
        ribbons.gameObject.AddComponent<dfPanelFlowLayout>();
        equipment.RibbonsContainer = ribbons;
        equipment.OverflowRibbon = Placed(Control<dfPanel>(go, "OverflowRibbon"), new Rect(1010, 520, 120, 40));
        equipment.SalvageRibbon = Placed(Control<dfPanel>(go, "SalvageRibbon"), new Rect(1100, 100, 120, 350));
        Placed(Control<dfButton>(go, "CraftRibbonButton"), new Rect(1100, 500, 120, 40));

        equipment.InventoryItemPrefab = Prefab<dfTextureSprite>("InventoryItem", typeof(InventoryDragableItem), typeof(dfPropertyBinding));
        var item = equipment.InventoryItemPrefab.GetComponent<InventoryDragableItem>();
        item.TintMaterial = TintMaterial();
        StartHidden(item.Highlight, item.Border1On1, item.Border2On2, item.Border2On3);
        equipment.InventoryRibbonPrefab = Prefab<dfCheckbox>("InventoryRibbon");
        equipment.InventoryRibbonPrefab.GetComponent<dfControl>().Size = new Vector2(120, 40);
        Control<dfLabel>(equipment.InventoryRibbonPrefab, "Label");
        return equipment;
    }

    /// <summary>
    /// The skills page: a splice (a button) for each of a hero's four skills and a slider for
    /// each of the three upgrade values the room lobby sends.
    /// </summary>
    static SkillsMenu SkillsPage(GameObject parent)
    {
        var skills = View<SkillsMenu>(parent, "SkillsMenu");
        for (int i = 1; i <= 4; i++)
        {
            var splice = Control<dfButton>(skills.gameObject, "Skill" + i).gameObject.AddComponent<SkillSplice>();
            skills.skillsSplices.Add(splice);
        }
        for (int i = 1; i <= 3; i++)
        {
            var slider = Control<dfSlider>(skills.gameObject, "Upgrade" + i);
            slider.MaxValue = 2 * SkillsMenu.DefaultUpgradeValue;
            skills.skillSliders.Add(slider);
            skills.skillHighlights.Add(Control<dfPanel>(slider.gameObject, "Highlight"));
            StartHidden(skills.skillHighlights[i - 1]);
        }
        return skills;
    }

    /// <summary>
    /// The shop's pad navigation and its page turning, which grabs two camera views (the page and
    /// the hero's preview) for the turning page.
    /// </summary>
    static void ShopNavigation(GameObject shop)
    {
        shop.AddComponent<UIShopSectionNavigation>();
        var pages = View<ShopPageChanger>(shop, "ShopPageChanger");
        pages.screenGrabber = View<CameraScreenGrabber>(pages.gameObject, "screenGrabber");
        pages.screenGrabber.camsToGrab = new List<Camera> { Control<Camera>(pages.screenGrabber.gameObject, "PageCamera"), Control<Camera>(pages.screenGrabber.gameObject, "PreviewCamera") };
    }

    /// <summary>The material the item icons are tinted with: its shader's texture and mask (UIColors).</summary>
    static Material TintMaterial()
    {
        var material = new Material(Shader.Find("Diffuse"));
        material.SetTexture("_MainTex", null);
        material.SetTexture("_Mask", null);
        return material;
    }

    static T Placed<T>(T control, Rect place) where T : dfControl
    {
        control.RelativePosition = new Vector3(place.x, place.y);
        control.Size = new Vector2(place.width, place.height);
        return control;
    }

    /// <summary>
    /// What the editor set on the parts that FillControls made: the hero page's tab checkboxes
    /// are one group (one checked at a time), the tooltips start hidden, the item tooltip's icon
    /// has the tint material; and the profile's bindings.
    /// </summary>
    static void FinishProfile(GameObject root)
    {
        StartHidden(root.GetComponentsInChildren<ProficiencyTooltip>(true));
        StartHidden(root.GetComponentsInChildren<InventoryItemTooltip>(true));
        var tabs = root.GetComponentsInChildren<CharacterFilterPanel>(true).First();
        tabs.leftFilter.GroupContainer = tabs.middleFilter.GroupContainer = tabs.rightFilter.GroupContainer = tabs.Control;
        var equipment = root.GetComponentsInChildren<EquipmentMenu>(true).First();
        equipment.InventoryItemTooltip.iconTexture.Material = TintMaterial();
        Bind<UICharacterMenu>(root, "LeftPanelButton", "OnLeftPanelButtonClick");
        Bind<EquipmentMenu>(root, "CraftRibbonButton", "OnCraftRibbonClick");
        Bind<SkillsMenu>(root, "ResetButton", "OnResetButtonClick");
        Bind<ProficienciesMenu>(root, "ResetButton", "OnResetButtonClick");
        var proficiencies = root.GetComponentsInChildren<ProficienciesMenu>(true).First();
        Bind(proficiencies.proficiencyItem.zippersContainer, proficiencies, "OnProficiencyItemClick");
        Bind(proficiencies.proficiencySkillItem.zippersContainer, proficiencies, "OnProficiencySkillItemClick");
    }
}
