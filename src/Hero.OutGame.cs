using System;
using System.Collections.Generic;
using System.Linq;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Service;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;
using Item = Galmetec.ServerEngine.Client.Model.Item;

/// <summary>
/// The hero as the out-of-game menus see it (InitDataManager.OutGameHeroes): its definition id,
/// the items it wears, its skill upgrades and proficiency tracks, and its entry in the shop.
/// The init values come from the init data and the level and proficiency points from the
/// player's profile, both looked up by HeroDefId.
/// </summary>
public partial class Hero : IOutGameShopHero
{
    private List<Item> equippedItems = new List<Item>();
    private List<HeroProficiency> proficiencies = new List<HeroProficiency>();

    /// <summary>Raised when an item was put on the hero and the change is kept.</summary>
    public event Action<Item> OnEquipemntItemAddRecieve;
    /// <summary>Raised when an item is put on the hero, before the change is kept.</summary>
    public event Action<Item> OnEquipemntItemAddSend;
    /// <summary>Raised when an item was taken off the hero and the change is kept.</summary>
    public event Action<Item> OnEquipmentItemRemoveRecieve;
    /// <summary>Raised when an item is taken off the hero, before the change is kept.</summary>
    public event Action<Item> OnEquipmentItemRemoveSend;

    /// <summary>The hero's entity name in the init data, e.g. "Letho of Gulet".</summary>
    public string HeroDefId { get; set; }

    /// <summary>Whether the hero is offered in the profile and the shop.</summary>
    public bool IsAvilable { get; set; }

    public List<Item> EquippedItems
    {
        get { return equippedItems; }
        set { equippedItems = value ?? new List<Item>(); }
    }

    /// <summary>One entry per skill; null when the player never chose upgrades.</summary>
    public List<SkillUpgrade> SkillUpgrades { get; set; }

    /// <summary>
    /// The tier markers of the Item and the Skill proficiency tracks. A missing track is added
    /// with its markers at the start.
    /// </summary>
    public List<HeroProficiency> Proficiencies
    {
        get
        {
            if (proficiencies == null)
                proficiencies = new List<HeroProficiency>();
            foreach (ProficiencyType type in new[] { ProficiencyType.Item, ProficiencyType.Skill })
            {
                if (!proficiencies.Any(p => p.Type == type.ToString()))
                {
                    HeroProficiency proficiency = new HeroProficiency();
                    proficiency.ProficiencyType = type;
                    proficiencies.Add(proficiency);
                }
            }
            return proficiencies;
        }
        set { proficiencies = value; }
    }

    /// <summary>The hero's init values, found by HeroDefId; null when there are none.</summary>
    public HeroInitValues HeroInitDataValues
    {
        get
        {
            InitDataManager data = PersistentSingleton<InitDataManager>.instance;
            if (data == null || HeroDefId == null)
                return null;
            return data.GetHeroInitValuesByName(HeroDefId);
        }
    }

    /// <summary>The player's level and proficiency points for this hero; null when the profile has none.</summary>
    public HeroUserData HeroDataBaseValues
    {
        get
        {
            UserProfile profile = ServiceManager.OutGameUserProfile;
            if (profile == null || profile.Characters == null)
                return null;
            return profile.Characters.FirstOrDefault(c => c.DefId == HeroDefId);
        }
    }

    /// <summary>
    /// The highest item tier the hero may wear: one tier for each marker of the Item track that
    /// the track's points have passed.
    /// </summary>
    public EquipmentItemProficiencyTier LockedEquipmentProficiencyTier
    {
        get
        {
            HeroUserData data = HeroDataBaseValues;
            if (data == null || data.Proficiencies == null)
                return EquipmentItemProficiencyTier.Tier0;
            Proficiency points = data.Proficiencies.FirstOrDefault(p => p.Type == ProficiencyType.Item.ToString());
            HeroProficiency track = Proficiencies.FirstOrDefault(p => p.Type == ProficiencyType.Item.ToString());
            if (points == null || track == null)
                return EquipmentItemProficiencyTier.Tier0;
            int tier = track.TierIndexes.Count(index => points.Points > index);
            return (EquipmentItemProficiencyTier)Mathf.Min(tier, (int)EquipmentItemProficiencyTier.Tier3);
        }
    }

    public string GetEntityName()
    {
        return HeroDefId;
    }

    public bool HasItem(Item item)
    {
        return item != null && equippedItems.Any(i => i == item || i.Id == item.Id);
    }

    /// <summary>
    /// Puts the item on the hero, out of the inventory. An item of the same type that the hero
    /// wore goes to the inventory cell the new item leaves.
    /// </summary>
    public void AddEquipmentItem(Item item)
    {
        if (item == null)
            return;
        if (OnEquipemntItemAddSend != null)
            OnEquipemntItemAddSend(item);

        var inventory = ServiceManager.OutGameUserProfile != null ? ServiceManager.OutGameUserProfile.Inventory : null;
        Item replaced = equippedItems.FirstOrDefault(i => i != item && i.ItemType == item.ItemType);
        if (replaced != null)
        {
            equippedItems.Remove(replaced);
            replaced.PageNo = item.PageNo;
            replaced.PosX = item.PosX;
            replaced.PosY = item.PosY;
            replaced.IsInOverflow = false;
            if (inventory != null && !inventory.Items.Contains(replaced))
                inventory.Items.Add(replaced);
        }
        if (inventory != null)
        {
            inventory.Items.Remove(item);
            inventory.OverflowItems.Remove(item);
            inventory.RefreshGrids();
        }
        item.IsInOverflow = false;
        if (!equippedItems.Contains(item))
            equippedItems.Add(item);

        if (OnEquipemntItemAddRecieve != null)
            OnEquipemntItemAddRecieve(item);
    }

    /// <summary>
    /// Takes the item off the hero. With toInventory it is put on the inventory page and cell it
    /// holds (PageNo, PosX, PosY); without, it is gone (salvaged).
    /// </summary>
    public void RemoveEquipmentItem(Item item, bool toInventory = false)
    {
        if (item == null || !HasItem(item))
            return;
        if (OnEquipmentItemRemoveSend != null)
            OnEquipmentItemRemoveSend(item);

        equippedItems.RemoveAll(i => i == item || i.Id == item.Id);
        var inventory = ServiceManager.OutGameUserProfile != null ? ServiceManager.OutGameUserProfile.Inventory : null;
        if (toInventory && inventory != null)
        {
            item.IsInOverflow = false;
            if (!inventory.Items.Contains(item))
                inventory.Items.Add(item);
            inventory.RefreshGrids();
        }

        if (OnEquipmentItemRemoveRecieve != null)
            OnEquipmentItemRemoveRecieve(item);
    }

    /// <summary>
    /// Spends one proficiency point on the track of this type (a ProficiencyType name) and stores
    /// the points on the backend.
    /// </summary>
    public void InsertProficiencyPoint(string type)
    {
        HeroUserData data = HeroDataBaseValues;
        if (data == null || data.Proficiencies == null)
            return;
        Proficiency proficiency = data.Proficiencies.FirstOrDefault(p => p.Type == type);
        if (proficiency == null)
            return;
        proficiency.Points++;
        StoreHeroData(data);
    }

    /// <summary>Gives back every spent proficiency point and stores the points on the backend.</summary>
    public void ResetProficiencies()
    {
        HeroUserData data = HeroDataBaseValues;
        if (data == null || data.Proficiencies == null)
            return;
        foreach (Proficiency proficiency in data.Proficiencies)
            proficiency.Points = 0;
        StoreHeroData(data);
    }

    private static void StoreHeroData(HeroUserData data)
    {
        if (!ServiceManager.ServiceManagerCheck())
            return;
        UserProfileService service = ServiceManager.instance.UserProfileService;
        ServiceManager.instance.Optimal(delegate() { return service.UpdateHeroData(data); }, delegate(object obj, AsyncTask task)
        {
            if (obj == null)
                Debug.LogWarning("Couldn't store the proficiencies of " + data.DefId);
        });
    }

    #region IOutGameShopHero

    public string GetProductDefID()
    {
        return HeroDefId;
    }

    public string GetProductName()
    {
        HeroInitValues values = HeroInitDataValues;
        return values != null ? values.LocalizedEntityName : HeroDefId;
    }

    public string GetProductDescription()
    {
        HeroInitValues values = HeroInitDataValues;
        return values != null ? values.LocalizedDescription : string.Empty;
    }

    /// <summary>Heroes have no tier; always Tier0.</summary>
    public EquipmentItemProficiencyTier GetProficiencyTier()
    {
        return EquipmentItemProficiencyTier.Tier0;
    }

    /// <summary>(1, 1): a hero has no size of its own.</summary>
    public Vector2 Size
    {
        get { return Vector2.one; }
    }

    #endregion
}
