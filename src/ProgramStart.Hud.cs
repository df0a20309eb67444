using _GUI._Daikon.HUD;
using _GUI._Daikon.HUD.Item;
using _GUI._Daikon.Item;
using UnityEngine;

/// <summary>
/// The player's parts of the game layout: the minimap's place, the in-game shop's buy button, the stats panel's item icons, the ping markers, the
/// skill bar's buttons (a skill each for Q, W and E, beside the teleport and the ping), the places
/// of the boosts' queue and the consumable buttons (A and S), with the bindings the editor made.
/// </summary>
public static partial class ProgramStart
{
    const int SkillBarSlots = 3;
    const int SkillLevelPoints = 4;
    const int ConsumableSlots = 2;
    const int BoostPlaces = 6;

    static dfTextureSprite[] ItemIcons(GameObject parent, string name)
    {
        var icons = new dfTextureSprite[3];
        for (int tier = 0; tier < icons.Length; tier++)
            icons[tier] = Control<dfTextureSprite>(parent, name + tier);
        return icons;
    }

    /// <summary>
    /// The icon shown for an item, a skill or a unit whose own icon is not there: a blank one.
    /// </summary>
    static void RegisterIcons()
    {
        Engine.RegisterAsset(TextureManager.UknownTexture, () => new Texture2D(1, 1));
    }

    static void PlayerHudViews(GameObject root)
    {
        // The minimap in the bottom right corner of the screen, a click on it shows that place.
        var minimap = root.GetComponentsInChildren<HUDMiniMap>(true)[0];
        minimap.map.RelativePosition = new Vector3(1080f, 520f);
        minimap.map.Size = new Vector2(200f, 200f);
        Bind(minimap.map, minimap, "OnMapClick");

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

        // The ping markers show only while pinged.
        var pings = root.GetComponentsInChildren<HUDPings>(true)[0];
        pings.leftPing.gameObject.SetActive(false);
        pings.rightPing.gameObject.SetActive(false);

        // The stats panel's icons of the items held, one for each tier of each kind.
        var stats = root.GetComponentsInChildren<HUDStats>(true)[0];
        stats.weaponIcons = ItemIcons(stats.gameObject, "WeaponIcon");
        stats.armorIcons = ItemIcons(stats.gameObject, "ArmorIcon");
        stats.talismanIcons = ItemIcons(stats.gameObject, "TalismanIcon");

        var boosts = root.GetComponentsInChildren<BoostQueue>(true)[0];
        boosts.boostLabels = new dfLabel[BoostPlaces];
        for (int i = 0; i < BoostPlaces; i++)
            boosts.boostLabels[i] = Control<dfLabel>(boosts.gameObject, "Boost" + i);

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
    /// What the pointer clicks to pick a hero (a collider on a child of it) and the effect its
    /// teleport shows.
    /// </summary>
    static void HeroParts(Hero hero)
    {
        GameObject clickable = Child(hero.gameObject, "ClickableObject");
        clickable.AddComponent<CapsuleCollider>();
        hero.clickableObject = clickable.AddComponent<ClickableObject>();
        hero.teleportPrefab = Art("TeleportEffect");
    }

    /// <summary>
    /// A mark drawn on the map or the minimap: a blank model that the code colours.
    /// </summary>
    static Transform MinimapMark(string name)
    {
        Engine.RegisterPrefab(name, () =>
        {
            var mark = new GameObject(name);
            mark.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            return mark;
        });
        return ((GameObject)Resources.Load(name)).transform;
    }

    /// <summary>
    /// The rings the selection manager puts under a selected entity, and the circle that shows an
    /// enemy tower's reach.
    /// </summary>
    static void SelectionRings(SelectionManager selection)
    {
        selection.selectionAllyPrefab = MinimapMark("SelectionAlly");
        selection.selectionEnemyPrefab = MinimapMark("SelectionEnemy");
        selection.selectionNeutralPrefab = MinimapMark("SelectionNeutral");
        selection.selectionInactivePrefab = MinimapMark("SelectionInactive");
        selection.selectionScale = 1f;
        selection.rangeOfSelectionPref = MinimapMark("TowerRange").gameObject.AddComponent<RangeViewerShadered>();
    }
}
