using _GUI._Daikon.HUD;
using _GUI._Daikon.HUD.Item;
using _GUI._Daikon.Item;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// The player's parts of the game layout: the in-game shop's buy button and item slot, the skill
/// bar's buttons (a skill each for Q, W and E, beside the teleport and the ping), the consumable
/// buttons (A and S), with the bindings the editor made.
/// </summary>
public static partial class ProgramStart
{
    const int SkillBarSlots = 3;
    const int SkillLevelPoints = 4;
    const int ConsumableSlots = 2;

    /// <summary>
    /// The icon shown for an item, a skill or a unit whose own icon is not there: a blank one.
    /// </summary>
    static void RegisterIcons()
    {
        Engine.RegisterAsset(TextureManager.UknownTexture, () => new Texture2D(1, 1));
    }

    static void PlayerHudViews(GameObject root)
    {
        var shop = root.GetComponentsInChildren<HUDShop>(true)[0];
        shop.tutorialShopSupport.transform.parent = shop.buyButton.transform;
        Bind(shop.buyButton, shop, "OnBuyClick");

        var skills = root.GetComponentsInChildren<HUDSkills>(true)[0];
        skills.teleportButton.type = SkillHUDItemType.Teleport;
        skills.pingButton.type = SkillHUDItemType.Ping;
        skills.skillItems = new SkillHUDItem[SkillBarSlots];
        for (int i = 0; i < SkillBarSlots; i++)
        {
            var item = View<SkillHUDItem>(skills.gameObject, "Skill" + i);
            item.iconButton = Control<dfButton>(item.gameObject, "SkillButton");
            item.plus = Control<dfButton>(item.gameObject, "PlusButton");
            for (int point = 0; point < SkillLevelPoints; point++)
                item.levelPoints.Add(Control<dfPanel>(item.gameObject, "LevelPoint" + point));
            FillControls(item.gameObject);
            Bind(item.plus, skills, "OnPlusButtonClick");
            skills.skillItems[i] = item;
        }
        foreach (SkillHUDItem item in skills.GetComponentsInChildren<SkillHUDItem>(true))
        {
            Bind(item.iconButton, skills, "OnSkillButtonClick");
            Bind(item.iconButton, skills, "OnSkillButtonStateChanged", "ButtonStateChanged");
        }

        var consumables = root.GetComponentsInChildren<HUDConsumables>(true)[0];
        for (int i = 0; i < ConsumableSlots; i++)
        {
            var button = View<HUDPlayerEquipmentItem>(consumables.gameObject, "Consumable" + i);
            button.skillButton = Control<dfButton>(button.gameObject, "UseButton");
            FillControls(button.gameObject);
            Bind(button.skillButton, button, "OnClick");
            consumables.consumablesList.Add(button);
        }
    }

    /// <summary>
    /// What the pointer clicks to pick an entity: a collider on a child of it.
    /// </summary>
    static void ClickableOf(Entity entity)
    {
        GameObject clickable = Child(entity.gameObject, "ClickableObject");
        clickable.AddComponent<CapsuleCollider>();
        entity.clickableObject = clickable.AddComponent<ClickableObject>();
    }
}
