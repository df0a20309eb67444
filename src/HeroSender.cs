/*
 * Wraps a hero in the mover sender and replicates its mana, score, kill streak, skill levels,
 * queued skill and item, and its three item stores. The constructor wraps the hero's inventory,
 * consumable inventory and wallet in senders that record changes. UpdateModified later forwards
 * any non-empty change tables, a modified score and, while players are locked, the state.
 * GetAllProperties sends full snapshots of the same data. Teleport and item-use actions are sent
 * first and then run on the hero, while many members simply read through to the hero.
 */
using System.Collections.Generic;
using Assets._Controllable;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Debug;
using Assets._Inventory;
using Assets._Inventory.New;
using Assets._Network.Codes;
using Assets._Network.Sender;
using Assets._Network.Sender.BasicEntity;
using Assets._Network.Sender.NewInventory;
using Assets._Skins;
using Assets.game;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Sender - movable entity
/// </summary>
public class HeroSender : Assets._Network.Sender.BasicEntity.MoverSender, Assets._Controllable.BasicEntity.IAttackerControllable, Assets._Controllable.BasicEntity.IEntityControllable, Assets._Controllable.BasicEntity.IMoverControllable, IHeroControllable
{
    /// <summary>
    /// hero being sended
    /// </summary>
    private Hero hero;

    /// <summary>
    /// The Inventory, ConsumableInventory and Wallet properties hand out these senders rather than
    /// the raw stores, so callers' changes pass through them.
    /// </summary>
    private InventorySender _consumableInventorySender;
    private InventorySender _inventorySender;
    private WalletSender walletSender;

    #region Initialization

    /// <summary>
    /// Intiialize hero sender
    /// </summary>
    /// <param name="entity">hero to initialize with</param>
    public HeroSender(Hero entity)
        : base(entity)
    {
        hero = entity;

        // The as cast gives null both when the hero has no consumable inventory and when it has
        // one of another type. The error is only logged, and the sender is still built; in that
        // case it stays disabled.
        ConsumableInventory consInvMiddleMan = hero.ConsumableInventory as ConsumableInventory;
            if (consInvMiddleMan == null)
            {
                Debug.LogError("ConsumableInventory is null");
            }
            _consumableInventorySender = new InventorySender(consInvMiddleMan, this);

        // Same check for the main inventory; GetInventory later casts the sender's inventory back
        // to this type.
        Assets._Inventory.New.Inventory invMiddleMan = hero.Inventory as Assets._Inventory.New.Inventory;
        if (invMiddleMan == null)
        {
            Debug.LogError("Inventory is null");
        }
        _inventorySender = new InventorySender(invMiddleMan, this);

        Assets._Inventory.New.Wallet walMiddleMan = hero.Wallet as Assets._Inventory.New.Wallet;
        if(walMiddleMan == null)
        {
            Debug.LogError("Wallet is null");
        }
        // The wallet sender is built even when the cast yields null.
        walletSender = new WalletSender(walMiddleMan);
    }
    
    #endregion

    /// <summary>
    /// Full snapshot: base mover properties, then mana lost, score, the complete slot tables of
    /// both inventories and the wallet, the skill level map and the kill streak.
    /// </summary>
    public override void GetAllProperties(ExitGames.Client.Photon.Hashtable toSendHashtable)
    {
        base.GetAllProperties(toSendHashtable);
        toSendHashtable[EntityProperty.ManaLost] = hero.LostMana;
        toSendHashtable[EntityProperty.Score] = hero.Score;        
        toSendHashtable[EntityProperty.Inventory] = _inventorySender.GetAllSlots();
        toSendHashtable[EntityProperty.ConsumableInventory] = _consumableInventorySender.GetAllSlots();
        toSendHashtable[EntityProperty.Wallet] = walletSender.GetAllSlots();
        toSendHashtable[EntityProperty.Skill] = GetLevelsOfAllSkills();
        toSendHashtable[EntityProperty.KillsInRow] = hero.KillsInRow;
    }

    #region Implementation of IHero

    public bool CanTeleport
    {
        get
        {
            return hero.CanTeleport;
        }
    }

    public bool IsControlledByLocalInput
    {
        get
        {
            return hero.IsControlledByLocalInput;
        }
    }

    public bool IsInOwnerMode
    {
        get
        {
            return hero.IsInOwnerMode;
        }
        // Not reported; only the hero is updated.
        set
        {
            hero.IsInOwnerMode = value;
        }
    }

    public float TimeLeftToRespawn
    {
        get
        {
            return hero.TimeLeftToRespawn;
        }
    }

    public HeroItemPreferences HeroItemPreferences
    {
        get
        {
            return hero.HeroItemPreferences;
        }
        private set
        {
        }
    }
    public override float RespawnInterval
    {
        get
        {
            return hero.RespawnInterval;
        }
        // Reported with the flag set to true before the hero is updated.
        set
        {
            OnPropertyChanged(EntityProperty.RespawnInterval, value, true);
            hero.RespawnInterval = value;
        }
    }

    public void StartTeleport(Vector3 pos, float time = 5f)
    {
        // The action table holds the type Teleport, the target position and the time (5 by
        // default). It is sent before the hero starts the teleport locally.
        Hashtable toSendHashtable = new Hashtable();
        toSendHashtable[ActionProperty.ActionType] = EntityAction.Teleport;
        toSendHashtable[ActionProperty.Position] = pos;
        toSendHashtable[ActionProperty.Time] = time;
        SendAction(toSendHashtable);
        hero.StartTeleport(pos, time);
    }

    public void UseItem(Assets._Inventory.New.Item item, int itemIndex, Assets._Controller.Dispatcher.SkillParams param = null)
    {
        Hashtable toSendHashtable = new Hashtable();
        toSendHashtable[ActionProperty.ActionType] = EntityAction.UseItem;
        toSendHashtable[ActionProperty.ItemId] = item.Id.Value;
        toSendHashtable[ActionProperty.ItemSlotId] = itemIndex;
        // SetSkillData receives param, which may be null, together with the table before the
        // action is sent.
        SetSkillData(param, toSendHashtable);

        SendAction(toSendHashtable);

        hero.UseItem(item, itemIndex, param);
    }

    public void SetSkillLvl(int skillId, int level)
    {
        // The level is changed first, and then the whole level map is reported, not only the
        // changed skill.
        hero.SetSkillLvl(skillId, level);
        OnPropertyChanged(EntityProperty.Skill, GetLevelsOfAllSkills());
    }

    private Dictionary<byte, object> GetLevelsOfAllSkills()
    {
        Dictionary<byte, object> dictLevel = new Dictionary<byte, object>();

        // Keys are skill indices and values are levels, both as bytes. For example, three skills
        // at levels 2, 0 and 1 give {0:2, 1:0, 2:1}.
        for (byte i = 0; i < hero.GetSkillCount(); ++i)
        {
            dictLevel[i] = (byte)hero.GetSkill(i).Level;
        }

        return dictLevel;
    }

    public KillState UpdateEntityDeath(IEntityControllable victim, IAttackerControllable attacker)
    {
        return hero.UpdateEntityDeath(victim, attacker);
    }

    public KillState CheckKillState(IEntityControllable victim, IAttackerControllable attacker)
    {
        return hero.CheckKillState(victim, attacker);
    }

    public float Mana
    {
        get { return hero.Mana; }
    }

    public float MaxMana
    {
        get { return hero.MaxMana; }
    }

    public float LostMana
    {
        get { return hero.LostMana; }
        set
        {
            hero.LostMana = value;
            // The hero is updated first, and the value is then reported with the flag set to
            // false, as KillsInRow also does.
            OnPropertyChanged(EntityProperty.ManaLost, value, false);
        }
    }

    public float ManaRegen
    {
        get { return hero.ManaRegen; }
    }

    public float AbilityPower
    {
        get { return hero.AbilityPower; }
    }

    public float AbilityPowerBase
    {
        get { return hero.AbilityPowerBase; }
    }

    public List<EntityBoost> AbilityPowerBoosts
    {
        get { return hero.AbilityPowerBoosts; }
    }

    public bool IsNegativeSilenced
    {
        get { return hero.IsNegativeSilenced; }
    }

    public HeroStyle Style
    {
        get { return hero.Style; }
    }

    public int GetSkillCount()
    {
        return hero.GetSkillCount();
    }

    public Skill GetSkill(int id)
    {
        return hero.GetSkill(id);
    }

    public IInventory<ISlot<IBaseItem>> ConsumableInventory
    {
        get { return _consumableInventorySender; }
    }

    public IInventory<ISlot<IBaseItem>> Inventory
    {
        get { return _inventorySender; }
    }

    public Assets._Inventory.New.Inventory GetInventory()
    {
        // The cast throws if the wrapped inventory is of another type, and it yields null if the
        // constructor's cast failed.
        return (Assets._Inventory.New.Inventory)_inventorySender.Inventory;
    } 

    public IWallet Wallet
    {
        get { return walletSender; }
    }

    public Score Score
    {
        get { return hero.Score; }
        // Besides this direct report, UpdateModified also reports the score whenever its modified
        // flag is set.
        set
        {
            hero.Score = value;
            OnPropertyChanged(EntityProperty.Score, value);
        }
    }

    public int KillsInRow
    {
        get { return hero.KillsInRow; }
        set
        {
            hero.KillsInRow = value;
            OnPropertyChanged(EntityProperty.KillsInRow, value, false);
        }
    }

    /// <summary>
    /// Not replicated 
    /// </summary>
    public int KillsInShortTime
    {
        get { return hero.KillsInShortTime; }
    }

    public Score GetScore()
    {
        return hero.Score;
    }

    public float TeleportCastTime
    {
        get { return hero.TeleportCastTime; }
    }
    public float TeleportTimeLeft
    {
        get { return hero.TeleportTimeLeft; }
    }
    public List<HitInfo> HitList
    {
        get { return hero.HitList; }
    }

    public int Stance
    {
        get
        {
            return hero.Stance;
        }
        set
        {
            // Reported before the hero's stance changes, unlike Score and KillsInRow.
            OnPropertyChanged( EntityProperty.Stance, value);
            hero.Stance = value;
        }
    }

    public bool HasAttackerOnHitList(IAttackerControllable attacker)
    {
        return hero.HasAttackerOnHitList(attacker);
    }

    public Skill SkillInQueue
    {
        get
        {
            return hero.SkillInQueue;
        }
        set
        {
            hero.SkillInQueue = value;
            // A cleared queue is sent as -1; otherwise the skill's MyId is sent.
            if (value == null)
            {
                OnPropertyChanged(EntityProperty.SkillInQueue, -1);
            }
            else
            {
                OnPropertyChanged(EntityProperty.SkillInQueue, value.MyId);
            }
        }
    }

    public IBaseItem ItemInQueue
    {
        get
        {
            return hero.ItemInQueue;
        }
        set
        {
            hero.ItemInQueue = value;
            // A cleared item queue is sent as an empty string; otherwise the string form of the
            // item id is sent.
            if (value == null)
            {
                OnPropertyChanged(EntityProperty.ItemInQueue, string.Empty);
            }
            else
            {
                OnPropertyChanged(EntityProperty.ItemInQueue, value.Id.ToString());
            }
        }
    }

    protected override void UpdateModified()
    {
        // Runs after the base's own checks and adds each pending hero-specific change. Empty
        // change tables are skipped, so nothing is sent for untouched stores.
        base.UpdateModified();

        if (hero.Score.modified)
        {
            OnPropertyChanged(EntityProperty.Score, hero.Score);
        }

        if (_inventorySender.modified.Count != 0)
        {
            OnPropertyChanged(EntityProperty.Inventory, _inventorySender.modified);
        }

        if (_consumableInventorySender.modified.Count != 0)
        {
            OnPropertyChanged(EntityProperty.ConsumableInventory, _consumableInventorySender.modified);
        }

        if (walletSender.modified.Count != 0)
        {
            OnPropertyChanged(EntityProperty.Wallet, walletSender.modified);
        }

        // While players are locked, the current state is reported on every UpdateModified call,
        // whether or not it changed.
        if (GameManager.instance.ArePlayersLocked)
        {
            OnPropertyChanged(EntityProperty.State, State, false);
        }
    }


    protected override void ResetReliableModified()
    {
        base.ResetReliableModified();
        // Clearing the score's modified flag after the base reset stops UpdateModified from
        // reporting the score again until the flag is set anew.
        hero.Score.modified = false;
    }

    #endregion

    #region Implementation of IHero

    public EnergyType SkillEnergyType
    {
        get { return hero.SkillEnergyType; }
    }

    public HeroFightStyle FightStyle
    {
        get { return hero.FightStyle; }
    }

    public int AviableSkillPoints
    {
        get { return hero.AviableSkillPoints; }
    }

    public bool ThiefMode
    {
        get
        {
            return hero.ThiefMode;
        }
        // Like IsInOwnerMode, this setter only updates the hero and reports nothing.
        set
        {
            hero.ThiefMode = value;
        }
    }

    public void PickUpDrop(Drop drop)
    {
        // The drop id is reported after the hero picks the drop up.
        hero.PickUpDrop(drop);
        OnPropertyChanged(EntityProperty.DropPickedUp, drop.Id);
    }

    public string CharacterName
    {
        get { return hero.CharacterName; }
    }
    
    public HeroParams HeroProfileParams
    {
        get { return hero.HeroProfileParams; }
    }

    public bool NotUsingUltimateSkill 
    { 
        get 
        { 
            return hero.NotUsingUltimateSkill; 
        } 
    }

    #endregion
}
