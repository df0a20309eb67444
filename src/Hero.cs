/*
 * Drives a player-controlled hero: it builds the hero's stats, skills, inventories and wallet,
 * tracks mana, stance, teleport and cast state, and pays out gold and experience when something
 * dies. Setup runs in order: Awake creates the wallet, Initialize loads stats, items and skin from
 * HeroInitValues, and PostInitialize builds the skill array, raises the hero to the start level
 * and applies per-level item stats. Stat changes from items, mutagens and level-ups all pass
 * through OnPreferenceChange. State changes go through the State setter, which updates the
 * animation, while OnStateChange handles the game-side effects. A hit list of recent attackers
 * decides which heroes get assist rewards in UpdateEntityDeath.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P31;
using System.Linq;
using System;
using System.Xml.Serialization;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using Assets._Mutagens.New;
using Assets._Shop;
using Assets._Controllable._Items;
using Assets._Controllable.Hero;
using Assets._Client;
using Assets._Effects._AdditionalStates;
using Assets._Effects._Boosts;
using Assets._Inventory;
using Assets._Soundsystem._Placeholders;
using Assets._Common;
using Assets._AudioAbility;
using Assets._Debug;
using Assets._Inventory.New;
using Assets._Inventory.New.Items;
using Assets._Network;
using Assets._OutGame;
using Assets._Skins;

public partial class Hero : Mover, IAttackerControllable, IHeroControllable, IHeroInspectable 
{
    public Color playerColor;
	public Transform teleportPrefab;
	/// <summary>
	/// Default teleport channel time in seconds; StartTeleport replaces it with the time it is
	/// given.
	/// </summary>
	private float teleportCastTime = 5f;
	
    #region PRIVATE_FIELDS
	// preferences
	private LifeManaPreference mana;
	private SimplePreference manaRegen;
	private SimplePreference silencePref;
	private SimplePreference abilityPower;
	/// <summary>
	/// Holds the four base skills, then four more per stance; a stance slot may point at the same
	/// Skill object as its base slot.
	/// </summary>
	private Skill[] skills;
    private ConsumableInventory _consumableInventory;
    private Inventory _inventory;
    private HeroItemPreferences heroItemPreferences;
    private HeroParams heroProfileParams;
	private Score score;
	private HeroStyle style;
	// teleportation
	private float teleportBeginTime = 0f;
	private Vector3 teleportPos;
	private Transform teleportObject;
	private Skill skillToCast;
	private float lastCastTime;
	/// <summary>
	/// Recent attackers with their summed damage, kept by ReceiveHit and read for assists and
	/// LastHeroHitter.
	/// </summary>
	private List<HitInfo> hitList;
	private HeroInitValues initVals;
	private int usedSkillPoints;
	/// <summary>
	/// Time of this hero's last hero kill; killTimeCounter resets ten seconds after it.
	/// </summary>
	private float lastKillUpdate = 0f;
	private int killTimeCounter = 0;
	/// <summary>
	/// Together with lastKillTime, this stops one victim from being counted twice within five
	/// seconds.
	/// </summary>
	private IEntityControllable lastVictim;
	private float lastKillTime = 0f;
	private EntityPath pathFinding;
	private Vector3 lastLineBeg;
	private Vector3 lastLineEnd;
	private Vector3[] lastPoints;
	private int stance;
    private bool thiefMode;
    private float lastThiefModeUp;
    private EntityBoost thiefBoost;
	private float lastVoiceMessageTime;
	protected HeroVisual heroVisual;
    private IItem _itemToRemove;
    private int _slotIndexToRemove;
    private SkillParams _skillParamsToRemove;
    #endregion

    #region HANDLERS_STUFF

    #region EVENTS

	public event OnGoldDrop 					onGetGoldFromEnemy;
    public event OnStanceChange 				onStanceChange;
    public event Action<IHeroControllable, EntityState> onTeleportStart;
    public event Action<IHeroControllable> onTeleportCancel;
    public event Action<IHeroControllable> onTeleportBlink;
    public event Action<IHeroControllable> onTeleportBlinked;
    public event Action<IHeroControllable> onCastStart;
    public event Action<IHeroControllable> onVoiceRecieve;
    public event Action<Hero, Skill> onSkillUse;
    public event Action<Hero, Item> onItemUsed;
    public event Action<Hero, Item> onBombUsed;
    #endregion
    #endregion

    /// <summary>
    /// Gives inspectors the same getter table that GetStat uses, indexed by StatisticType.
    /// </summary>
    System.Func<SimplePreference>[] IHeroInspectable.GetStats() { return StatsGetter; }

    public void FireOnTeleportBlinkEvent()
    {
        if (onTeleportBlink != null) onTeleportBlink(this);
    }

    public void FireOnTeleportBlinkedEvent()
    {
        if (onTeleportBlinked != null) onTeleportBlinked(this);
    }

    #region SERVICE

	public override void Awake()
	{
		base.Awake ();
		EntityType = EType.Hero;
		animationController = GetComponent<Assets._Animations.AbstractAnimationController>();
		pathFinding = GetComponent<EntityPath>();
        // Starting cash and cash increase come from the current InventorySettings instance.
        Wallet = new Wallet(InventorySettings.currentInstance.cash,
            (int)InventorySettings.currentInstance.cashIncrease);
	}

    private void InitializeHeroItemPreferences(HeroParams heroParams)
    {
        // Potion and bomb ids that are null or empty are stored as string.Empty. Any exception is
        // logged and not rethrown, so Initialize goes on without these preferences.
        try
        {
            heroItemPreferences = new HeroItemPreferences();
            HeroItemPreferences.AddItem(ShopCategory.Potions, new Id(GlobalExtensions.IsEmptyOrNull(heroParams.potion) ? string.Empty : heroParams.potion));
            HeroItemPreferences.AddItem(ShopCategory.Bombs, new Id(GlobalExtensions.IsEmptyOrNull(heroParams.bomb) ? string.Empty : heroParams.bomb));
        }
        catch (Exception exception)
        {
            Debug.LogError(exception);
        }
    }

    private void InitializeInventories()
    {
        // Must run after InitializeHeroItemPreferences, because the consumable slots are generated
        // from HeroItemPreferences. Stat changes from both inventories are routed to
        // OnPreferenceChange.
        _consumableInventory = new ConsumableInventory(this, InventorySettings.currentInstance.maxConsumableItemCount)
        {
            OnInventoryStatChanged = OnPreferenceChange,
            Slots = ShopManager.instance.GenerateBindedItemSlots(HeroItemPreferences, this),
            _owner = this
        };

        _inventory = new Inventory(this, InventorySettings.currentInstance.maxItemCount)
        {
            OnInventoryStatChanged = OnPreferenceChange,
            _owner = this
        };
    }

	public override void Initialize(IEntityController controller, EntityInitValues iniValues, Team team, int entityId) 
	{
        // initVals must be set first, because InitBootsBeltGlovesStats reads it. That method
        // changes initVals.afterLvlBoost, and initVals is the same object that base.Initialize
        // receives as iniValues.
        initVals = (HeroInitValues)iniValues;
        InitBootsBeltGlovesStats();
		base.Initialize (controller, iniValues, team, entityId);
        InitializeHeroItemPreferences(initVals.SkinParams);
        InitializeInventories();
        hitList = new List<HitInfo>();
        heroProfileParams = initVals.SkinParams;
		style = initVals.style;
		SkinLoaded = false;
		SkinManager.SetSkin( this, initVals.skinName, initVals.SkinParams.armor, initVals.SkinParams.weapon );
		mana = new LifeManaPreference(initVals.maxMana);
		manaRegen = new SimplePreference(initVals.manaRegen);
		silencePref = new SimplePreference (0);
		abilityPower = new SimplePreference (initVals.abilityPower);
		// Ranged heroes take their configured attack range as the lower limit; melee heroes get a
		// fixed 1.5.
		attackRange.downLimit = (initVals.fightStyle == HeroFightStyle.Range) ? initVals.attackRange : 1.5f;
        // Rage heroes start with the whole bar lost, so the bar is empty; other energy types start
        // full.
        if (SkillEnergyType == EnergyType.Rage)
        {
            LostMana = MaxMana;
        }
		UpdateRendering ();
		score = new Score ();
		transform.parent = PlayerManager.HeroContainer;
	}

    private void InitBootsBeltGlovesStats()
    {
        _itemsPerLevelStats = GetBootsBeltGlovesStats(initVals.SkinParams);
        // Flat per-level stats from boots, belt and gloves are added to the hero's level-up stats,
        // so every level-up also grants the item bonuses.
        initVals.afterLvlBoost = Statistics.SumStats(_itemsPerLevelStats, initVals.LevelUpHeroStats, true).ToPreferenceBoost();
        _itemsPerLevelPercentageStats = GetBootsBeltGlovesStats(initVals.SkinParams, true);
    }

    private Statistics _itemsPerLevelStats;

    /// <summary>
    /// Registered as a level-up delegate. For each percentage stat it scales the base value by (1 +
    /// value), so the bonus compounds: with 0.05, a base of 100 becomes 105 and then 110.25.
    /// Life/mana preferences scale their maximum instead.
    /// </summary>
    private void OnLevelUp_AddPercentageAdfixStats(IEntityControllable entity)
    {
        foreach (Statistic statistic in _itemsPerLevelPercentageStats.Stats)
        {
            SimplePreference option = GetStat(statistic.Type);
            LifeManaPreference lifeManaPreference = option as LifeManaPreference;
            if (lifeManaPreference != null)
                lifeManaPreference.MaxBaseValue *= (1f + statistic.Value);
            else
                option.BaseValue *= (1f + statistic.Value);
        }
    }

    private Statistics _itemsPerLevelPercentageStats;

    /// <summary>
    /// Sums the stats of the three out-game slots. A missing or unknown item gives null and is
    /// skipped, so a hero with no such items gets an empty initialized Statistics. With
    /// getPercentageStats it collects only the percentage adfix stats.
    /// </summary>
    private Statistics GetBootsBeltGlovesStats(HeroParams heroProfileParams, bool getPercentageStats = false)
    {
        Statistics bootsStatistics = GetOutGameInventoryItemStats(heroProfileParams.boots, getPercentageStats);
        Statistics beltStatistics = GetOutGameInventoryItemStats(heroProfileParams.belt, getPercentageStats);
        Statistics glovesStatistics = GetOutGameInventoryItemStats(heroProfileParams.gloves, getPercentageStats);
        Statistics startStatistics = new Statistics().Initialize();
        if (bootsStatistics != null)
        {
            startStatistics = Statistics.SumStats(startStatistics, bootsStatistics, true);
        }
        if (beltStatistics != null)
        {
            startStatistics = Statistics.SumStats(startStatistics, beltStatistics, true);
        }
        if (glovesStatistics != null)
        {
            startStatistics = Statistics.SumStats(startStatistics, glovesStatistics, true);
        }
        return startStatistics;
    }

    private static Statistic GetOutGameInventoryItemAdfixStat(string adfixName, bool getPercentageStats = false, bool multiplyLegendary = false)
    {
        // Returns null when the modifier id is unknown, or when its percentage flag differs from
        // the kind being collected. This lets one call site gather flat and percentage stats
        // separately.
        if (adfixName == null) return null;
        EquipmentItemModifier itemModifier = PersistentSingleton<InitDataManager>.instance.OutGameEquipmentItemModifiers.
            FirstOrDefault(fix => fix.ModifierDefId.Equals(adfixName));
        if (itemModifier != null && itemModifier.IsPercentageValue == getPercentageStats)
        {
            // A legendary item multiplies the per-level value: with a value of 2 and a multiplier
            // of 1.5, the stat becomes 3.
            float multiplier = multiplyLegendary ? PersistentSingleton<InitDataManager>.instance.itemRarityStatsMultiplier : 1f;
            return new Statistic(itemModifier.PerLevelStatistic.Type, itemModifier.PerLevelStatistic.Value * multiplier,
                itemModifier.PerLevelStatistic.Unique, itemModifier.IsPercentageValue);
        }
        return null;
    }

    private static Statistics GetOutGameInventoryItemStats(HeroParams.StatItem statItem, bool getPercentageStats = false)
    {
        if (statItem == null) return null;
        EquipmentItem inventoryItem = PersistentSingleton<InitDataManager>.instance.OutGameInventoryItems.
            FirstOrDefault(item => item.DefId.Equals(statItem.item));
        // In percentage mode the item's own stats are left out and the result starts empty, even
        // when the item is not found. In flat mode an unknown item returns null.
        Statistics itemStatistics = getPercentageStats ? new Statistics().Initialize() : inventoryItem != null ? Statistics.SumStats(new Statistics().Initialize(), inventoryItem.Statistics, false) : null;
        if (itemStatistics == null) return null;
        
        // ElementAtOrDefault gives null when there are fewer than two prefixes, and the adfix
        // lookup turns that into a null stat. statItem.prefixes itself must not be null.
        itemStatistics.AddStat(GetOutGameInventoryItemAdfixStat(statItem.prefixes.ElementAtOrDefault(0), getPercentageStats, statItem.isLegendary), true);
        itemStatistics.AddStat(GetOutGameInventoryItemAdfixStat(statItem.prefixes.ElementAtOrDefault(1), getPercentageStats, statItem.isLegendary), true);
        itemStatistics.AddStat(GetOutGameInventoryItemAdfixStat(statItem.suffix, getPercentageStats, statItem.isLegendary), true);
        return itemStatistics;
    }

    /// <summary>
    /// Indexes the getter table by the enum's integer value. The last three entries hold no getter,
    /// so those types must not be looked up.
    /// </summary>
    private SimplePreference GetStat(StatisticType s)
    {
        return StatsGetter[(int)s]();
    }

    private Func<SimplePreference>[] _statsGetter;
    /// <summary>
    /// Built lazily on first use. Each lambda reads its field at call time, so fields assigned
    /// later, such as mana in Initialize, are still seen.
    /// </summary>
    private System.Func<Assets._Controllable._EntityPreferences.SimplePreference>[] StatsGetter
    {
        get
        {
            if (_statsGetter == null)
            {
                _statsGetter = new Func<SimplePreference>[] // StatisticType count = 20
                {
                    ()=>attackDmg,//StatisticType.AttackDamage = 0,
                    ()=>life,//StatisticType.Health = 1,
                    ()=>attackSpeed,//StatisticType.AttackSpeed = 2,
                    ()=>moveSpeed,//StatisticType.MovingSpeed = 3,
                    ()=>armor,//StatisticType.Armor = 4,
                    ()=>magicResistance,//StatisticType.MagicResistance = 5,
                    ()=>mana,//StatisticType.Mana = 6,
                    ()=>lifeRegen,//StatisticType.HealthRegen = 7,
                    ()=>manaRegen,//StatisticType.ManaRegen = 8,
                    ()=>vampirism,//StatisticType.Vampirism = 9,
                    ()=>attackRange,//StatisticType.AttackRange = 10,
                    ()=>abilityPower,//StatisticType.AbilityPower = 11,
                    ()=>expertise,//StatisticType.SkillExpertise = 12,
                    ()=>cooldownReduction,//StatisticType.CooldownReduction = 13,
                    ()=>chanceToBeSeen,//StatisticType.ChanceToBeSeen = 14,
                    ()=>distortion,//StatisticType.Distortion = 15,
                    ()=>visibilityRange,//StatisticType.VisibilityRange = 16,
                    null,
                    null,
                    null,
                };
            }
            return _statsGetter;
        }
    }

    protected override void InitVisuals(EntityInitValues initValues)
	{
        // The single HeroVisual component also serves as the mover and attacker visual, so all
        // three references point at one object.
        entityVisual = this.AddComponentIfMissing<HeroVisual>().Initialize(this, initValues);
			heroVisual = (HeroVisual)entityVisual;
		moverVisual = heroVisual;
		attackerVisual = heroVisual;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribes the handler that InitializeInventories attached.
        if (_consumableInventory != null && _consumableInventory.OnInventoryStatChanged != null)
        {
            _consumableInventory.OnInventoryStatChanged -= OnPreferenceChange;
        }
    }

    public override void PostInitialize() 
	{
		// Logs an error but still continues when Initialize has not run.
		if (!Inited)
		{
			Debug.LogError ("First you have to initialize this entity!");
		}
		base.PostInitialize ();
        AddOnLevelUpDelegate(OnLevelUp_AddPercentageAdfixStats);
        int[] skillsLvl = null;

		// On a repeat call the old skill levels are saved by index and the old skill objects
		// destroyed, so the new skills can take those levels back.
		if (skills != null)
		{
			skillsLvl = new int[skills.Length];
			for (int i = 0; i < skills.Length; i++)
			{
				skillsLvl[i] = skills[i].Level;
				Destroy(skills[i].gameObject);
			}
		}

		List<Skill> skillsList = new List<Skill>{
			SkillManager.CreateSkill (initVals.skill1, (controller.Entity as IAttackerControllable)),
			SkillManager.CreateSkill (initVals.skill2, (controller.Entity as IAttackerControllable)),
			SkillManager.CreateSkill (initVals.skill3, (controller.Entity as IAttackerControllable)),
			SkillManager.CreateSkill (initVals.skill4, (controller.Entity as IAttackerControllable)),
		};
		
		//Skill стойки
		if(initVals.skillStances1 != null && initVals.skillStances1.Length > 0)
		{
			// For each stance it adds four skills. When a stance skill has the same id as the base
			// skill, the base Skill object is reused, so leveling one also levels the other.
			// skillStances2 to 4 are indexed with the same i and must be at least as long as
			// skillStances1.
			for (int i = 0; i < initVals.skillStances1.Length; i++) {
				if(initVals.skillStances1[i] != initVals.skill1){
					skillsList.Add(SkillManager.CreateSkill(initVals.skillStances1[i], (controller.Entity as IAttackerControllable)));
				}else{
					skillsList.Add(skillsList[0]);
				}
					
				if(initVals.skillStances2[i] != initVals.skill2){
					skillsList.Add(SkillManager.CreateSkill(initVals.skillStances2[i], (controller.Entity as IAttackerControllable)));
				}else{
					skillsList.Add(skillsList[1]);
				}
				if(initVals.skillStances3[i] != initVals.skill3){
					skillsList.Add(SkillManager.CreateSkill(initVals.skillStances3[i], (controller.Entity as IAttackerControllable)));
				}else{
					skillsList.Add(skillsList[2]);
				}
				if(initVals.skillStances4[i] != initVals.skill4){
					skillsList.Add(SkillManager.CreateSkill(initVals.skillStances4[i],(controller.Entity as IAttackerControllable)));
				}else{
					skillsList.Add(skillsList[3]);
				}
					
			}
		}
		
		skills = skillsList.ToArray();
		// The fourth base skill starts at level 1.
		skills[3].Level = 1;
		
		//Level Up стоек
		if(initVals.skillStances4 != null)
		{
			// Stance group i fills indexes 4+4i to 7+4i, so 7+4i is that stance's fourth skill;
			// for i = 0 this is index 7. skillsList holds the same Skill objects as skills.
			for (int i = 0; i < initVals.skillStances4.Length; i++) {
				skillsList[7+(i*4)].Level = 1;
			}
		}

		// Restores the saved levels by index; the new array must have no more entries than the old
		// one.
		if (skillsLvl != null)
		{
			for (int i = 0; i < skills.Length; i++)
			{
				skills[i].Level = skillsLvl[i];
			}
		}
        if(IsControlledByLocalInput)
        {
            AddOnLevelUpDelegate(PersistentSingleton<ServiceManager>.instance.UpdateHeroDataOnLevelUp);
        }
        // Adds experience one step at a time, and the loop ends only once Lvl reaches the
        // configured start level.
        while (Lvl < Level.Settings.startLevel)
		{
            Exp += Level.Settings.increaseExpPerLevel;
		}

        // Applied once directly, on top of any calls made through the level-up delegate registered
        // above. The flat item stats are then pushed through OnPreferenceChange.
        OnLevelUp_AddPercentageAdfixStats(this);
        OnPreferenceChange(_itemsPerLevelStats);
	}

    public void MutagensInitialization(string mutagens)
    {
        // A null string is treated as empty. All mutagen stats are summed and applied once at the
        // end.
        if (mutagens == null) mutagens = string.Empty;
        Statistics totalMutStats = new Statistics();
        totalMutStats.Initialize();
        foreach (Mutagen mutagen in MutagenManager.instance.UnPackMutagens(mutagens))
        {
            if (mutagen == null)
            {
                Debug.Log("Mutagen null");
                continue;
            }
            totalMutStats = Statistics.SumStats(totalMutStats, mutagen.Statistics, false);

            foreach (Id skillId in mutagen.PassiveSkillsIds)
            {
                if (string.IsNullOrEmpty(skillId.Value)) continue;
                // Each passive skill id is created at level 1. Anything that turns out not to be
                // passive is destroyed again, and kept skills are not added to the skills array.
                Skill newSkill = SkillManager.CreateSkill(skillId.Value, this);
                newSkill.Level = 1;
                if (newSkill.Type != SkillType.Passive)
                {
                    SkillManager.instance.DestroySkill(newSkill);
                }
            }
        }
        OnPreferenceChange(totalMutStats);
    }
	#endregion
    public bool IsControlledByLocalInput
    {
        get
        {
            // True only when a local hero exists and has the same Id as this hero.
            return PlayerManager.instance.LocalHero != null 
                && PlayerManager.instance.LocalHero.Id == Id;
        }
    }

    public float TimeLeftToRespawn
    {
        get
        {
            // Counts down from the last state change, so it goes negative once RespawnInterval has
            // passed.
            return LastStateChangeTime + RespawnInterval - Time.time;
        }
    }

	#region ACTION
		public override void UpdateEntity (bool updateState)
		{
			// Dead heroes skip the kill-window and thief-mode updates.
			if (!IsAlive) return;
			LastKillUpdate();
            UpdateThiefMode();
		}

		private void LastKillUpdate()
		{
            // Resets the multi-kill counter 10 seconds after the last hero kill. For example,
            // kills at t=0 and t=8 count as a double kill; with no further kill, the counter
            // resets after t=18.
            if ( lastKillUpdate + 10f < Time.time ) {
				killTimeCounter = 0;
			}
		}

        protected override void OnStateChange(EntityState before, EntityState after)
		{
			base.OnStateChange (before, after);
			// On respawn, Rage heroes are emptied again and other heroes get full mana.
			if (before == EntityState.Dead)
			{
			    if (SkillEnergyType == EnergyType.Rage)
			    {
			        (controller.Entity as IHeroControllable).LostMana = MaxMana;
			    }
			    else
			    {
			        (controller.Entity as IHeroControllable).LostMana = 0;
			    }
			}

			// Death clears the target, the stance, the kill streak and thief mode.
			if (after == EntityState.Dead)
			{
				if (AttackTarget != null)
					AttackTarget = null;
				Stance = 0;
				(controller.Entity as IHeroControllable).KillsInRow = 0;
                if(thiefMode)
                {
                    ThiefMode = false;
                }
			}

			if (after == EntityState.Cast)
			{
                if(onCastStart != null)
                {
                    onCastStart(this);
                }
				lastCastTime = Time.time;
			}

			// On leaving Teleport, the effect object is destroyed and the timer reset. The cancel
			// event fires only if the hero is more than one unit from the target point, meaning
			// the teleport did not land.
			if (before == EntityState.Teleport)
            {
                Destroy(teleportObject.gameObject);
				CancelTeleport ();
			    if (Vector3.Distance (teleportPos, Position) > 1f && onTeleportCancel != null) onTeleportCancel (this);
            }

            if (after == EntityState.Teleport)
            {
                
				// Creates the teleport effect as a child of the hero, centred on it.
				teleportObject = Instantiate(teleportPrefab) as Transform;
				teleportObject.parent = trans;
				teleportObject.localPosition = Vector3.zero;
				if (onTeleportStart != null)
					onTeleportStart (this, before);
            }
		}

        private void OnReceiveVoiceMessage()
        {
            lastVoiceMessageTime = Time.time;
            if(onVoiceRecieve != null)
            {
                onVoiceRecieve(this);
            }
        }

		public bool CanTeleport
		{get
			{return (state != EntityState.Teleport && IsAlive && !IsForcedToMove);}}

		public void StartTeleport (Vector3 pos, float time)
		{
            teleportCastTime = time;
			teleportBeginTime = Time.time;
			// The target height is snapped to the terrain height map.
			pos.y = HeightMap.GetHeight(pos);
			teleportPos = pos;
		}

		public void CancelTeleport ()
		{
			// Does nothing when no teleport is running.
			if (TeleportTimeLeft == float.PositiveInfinity)
                return;
			teleportBeginTime = 0;
		}

        public void UseItem(Item item, int slotIndex, SkillParams skillParams = null)
        {
            // Events fire after use and before removal. In owner mode the item stays in its slot.
            item.Use(this, skillParams);
            FireUseItemEvents(item);
            if(IsInOwnerMode)
                return;

            ConsumableInventory.RemoveItem(slotIndex);
        }

        private void FireUseItemEvents(Item item)
        {
            if (onItemUsed != null)
                onItemUsed(this, item);
            if (item.ShopCategory == ShopCategory.Bombs)
            {
                if (onBombUsed != null)
                    onBombUsed(this, item);
            }
        }

        public bool IsInOwnerMode
        {
            get;
            set;
        }

		public override void UseSkill (Skill skill, IEntityControllable reciever)
		{
			// LastCastedSkill must be set before State becomes Cast, because UpdateAnimation reads
			// it to choose the cast animation.
			AttackTarget = reciever;
            if (onSkillUse != null) onSkillUse(this, skill);
            RotateOnSkillUsed(skill, reciever.Position - Position);
            skill.Activate(AttackTarget);
			SetLastAttackTime (Time.time);
			thisAttacker.LastCastedSkill = skill;

			State = EntityState.Cast;
		}

		public override void UseSkill (Skill skill, Vector3 position)
		{
			// With a mismatched targeting type it logs a warning and skips activation, but still
			// records the skill and enters Cast. The line and curve overloads behave the same way.
			if (skill.TargetingType == Skill.TargetType.Pos)
            {
                RotateOnSkillUsed(skill, position - Position);
                if (onSkillUse != null) onSkillUse(this, skill);
                skill.Activate(position);
            }
			else Debug.LogWarning ("Bad skill type for this method - position targeting skill type only skill allowed\n" + skill.name);

			thisAttacker.LastCastedSkill = skill;
			State = EntityState.Cast;
		}

		public override void UseSkill (Skill skill, Vector3 beg, Vector3 end)
		{
			if (skill.TargetingType == Skill.TargetType.Line)
            {
                RotateOnSkillUsed(skill, end - Position);
                if (onSkillUse != null) onSkillUse(this, skill);
                skill.Activate(beg, end);
            }
			else Debug.LogWarning ("Bad skill type for this method - line(begin+end) targeting skill type only skill allowed\n" + skill.name);
			thisAttacker.LastCastedSkill = skill;
			State = EntityState.Cast;
		}

		public override void UseSkill (Skill skill, Vector3[] points)
		{
			if (skill.TargetingType == Skill.TargetType.Curve)
            {
                // Faces the first point of the curve; points must hold at least one element.
                RotateOnSkillUsed(skill, points[0] - Position);
                if (onSkillUse != null) onSkillUse(this, skill);
                skill.Activate(points);
            }
			else Debug.LogWarning ("Bad skill type for this method - line(begin+end) targeting skill type only skill allowed\n" + skill.name);
			thisAttacker.LastCastedSkill = skill;
			State = EntityState.Cast;
		}

        private void RotateOnSkillUsed(Skill skill, Vector3 direction)
        {
            // Turns the hero instantly toward the target unless the skill may be cast while
            // running and the hero is running, or a run-cast that returns to its last target is
            // already underway.
            if ((!skill.CanBeCastedInRun || State != EntityState.Run) 
                && !IsCastingSkillWhileRunning(skill))
            {
                RotateTowardsNow(direction);
            }
        }

        private bool IsCastingSkillWhileRunning(Skill skill)
        {
            return state == EntityState.Cast && lastState == EntityState.Run 
                && skill.CanBeCastedInRun && skill.AfterCastBehaviour == BehaviourAfterCast.BackToLastTarget;
        }

		public void SetSkillLvl(int skillId, int level)
		{
			skills[skillId].Level = level;
			// The HUD's plus buttons are refreshed only for the local hero and only when a game
			// layout exists.
			if(IsControlledByLocalInput && PersistentSingleton<GUIManager>.instance.GameLayout)
			{
				PersistentSingleton<GUIManager>.instance.GameLayout.HUDSkills.UpdateSkillPlusButtons();
			}
		}
	#endregion

	#region SKILL_STUFF
		/// <summary>
		/// Returns the first matching index, or -1. A Skill reused by a stance is found at its base
		/// index.
		/// </summary>
		public override int FindSkillId (Skill skill)
		{
			int skillCount = GetSkillCount ();
			for (int i = 0; i < skillCount; i++) {
				if (GetSkill (i) == skill) {
					return i;
				}
			}
			return -1;
		}
	#endregion
	#region PLAYER_FUNCTIONAL
		
		public KillState UpdateEntityDeath (IEntityControllable victim, IAttackerControllable attacker)
		{
            // No reward for a null victim or attacker, for an ally, or for the hero itself.
            if (victim == null || attacker == null || victim.EntityTeam == EntityTeam || victim.Id == Id)
            {
                return KillState.None;
            }
		    
			// The same victim within five seconds of the last counted kill is ignored.
			if (lastVictim != null && lastVictim.Id == victim.Id && Time.time - lastKillTime < 5f)
			{
				return KillState.None;
			}

			LevelSettings killSett = Level.Settings;

			InventorySettings inventorySettings = InventorySettings.currentInstance;
			lastKillTime = Time.time;
			lastVictim = victim;

			// The team share is added to every reward below. When nothing else applies it is paid
			// alone.
			var teamGivenCash = victim.GetGivenGold(RewardKillState.Team);
			var teamGivenExp = victim.GetGivenExp(RewardKillState.Team);

			if (attacker.Equals (this))
			{
				switch (victim.EntityType)
				{
					case EType.Hero:
						killTimeCounter++;
						lastKillUpdate = Time.time;
						(controller.Entity as IHeroControllable).KillsInRow++;
						// Example: the second hero kill within the window with KillsInRow at 3
						// gives kill + team + perDoubleKill + per3rdKill, plus level-gap and
						// first-blood bonuses where they apply.
						var gold = victim.GetGivenGold(RewardKillState.Kill) + teamGivenCash;
						var exp = victim.GetGivenExp(RewardKillState.Kill) + teamGivenExp;

						if (killTimeCounter == 2)
						{
							gold += inventorySettings.perDoubleKill;
							exp += killSett.perDoubleKill;
						}
						else if (killTimeCounter > 2)
						{
							gold += inventorySettings.perTripleKill;
							exp += killSett.perTripleKill;
						}

						if (KillsInRow == 2)
						{
							gold += inventorySettings.per2ndKill;
							exp += killSett.per2ndKill;
						}
						else if (KillsInRow > 2)
						{
							gold += inventorySettings.per3rdKill;
							exp += killSett.per3rdKill;
						}

						if (victim.Lvl < Lvl)
						{
							gold += inventorySettings.perLowerLevel;
							exp += killSett.perLowerLevel;
						}
						if (victim.Lvl > Lvl)
						{
							gold += inventorySettings.perUpperLevel;
							exp += killSett.perUpperLevel;
						}
						// First blood means neither side has recorded a death yet.
						if (PlayerManager.instance.EnemyDeaths + PlayerManager.instance.AllyDeaths == 0)
						{
							gold += inventorySettings.perFirstBlood;
							exp += killSett.perFirstBlood;
						}

						Exp += exp;
					    Wallet.Cash += gold;
						Wallet.TotalCash += gold;
                        NotifyGoldGain(victim, gold);

						return KillState.Killer;

					case EType.Minion:
					case EType.Worker:
						Exp += victim.GetGivenExp(RewardKillState.Kill) + teamGivenExp;

						var goldMinion = victim.GetGivenGold(RewardKillState.Kill) + teamGivenCash;
					    Wallet.Cash += goldMinion;
						Wallet.TotalCash += goldMinion;
                        NotifyGoldGain(victim, goldMinion);

						return KillState.MinionKiller;

					case EType.Monster:
						Exp += victim.GetGivenExp(RewardKillState.Kill) + teamGivenExp;

						var goldMonster = victim.GetGivenGold(RewardKillState.Kill) + teamGivenCash;
                        NotifyGoldGain(victim, goldMonster);
					    Wallet.Cash += goldMonster;
						Wallet.TotalCash += goldMonster;

						return KillState.MinionKiller;

					// Chests pay out but report KillState.None.
					case EType.Chest:
						Exp += victim.GetGivenExp(RewardKillState.Kill) + teamGivenExp;
						var goldChest = victim.GetGivenGold(RewardKillState.Kill) + teamGivenCash;

						NotifyGoldGain(victim, goldChest);

					    Wallet.Cash += goldChest;
						Wallet.TotalCash += goldChest;
						return KillState.None;

					case EType.Tower:
					case EType.Base:
						Exp += victim.GetGivenExp(RewardKillState.Kill) + teamGivenExp;
						var goldTower = victim.GetGivenGold(RewardKillState.Kill) + teamGivenCash;

                        NotifyGoldGain(victim, goldTower);
					    Wallet.Cash += goldTower;
						Wallet.TotalCash += goldTower;
						return KillState.TowerKiller;
				}
			}
			else
			{
				// Minion assists need the hero alive and within 8 units, compared as squared
				// distance 64. Hero assists need this hero on the victim's hit list. Tower assists
				// have no condition.
				var MINION_ASSIST_MAX_DIST_SQUARED = 8 * 8;
				var sqrDist = (victim.Position - Position).sqrMagnitude;
				if (victim.EntityType == EType.Hero && attacker.EntityType == EType.Hero && (victim as Hero).HasAttackerOnHitList(this))
				{
					Exp += victim.GetGivenExp(RewardKillState.Assist) + teamGivenExp;
					var gold = victim.GetGivenGold(RewardKillState.Assist) + teamGivenCash;

                    NotifyGoldGain(victim, gold);

				    Wallet.Cash += gold;
					Wallet.TotalCash += gold;
                    
                    return KillState.Assist;
				}
				else if (State != EntityState.Dead && victim.EntityType == EType.Minion && sqrDist < MINION_ASSIST_MAX_DIST_SQUARED)
				{
					Exp += victim.GetGivenExp (RewardKillState.Assist) + teamGivenExp;
					var gold = victim.GetGivenGold (RewardKillState.Assist) + teamGivenCash;

                    NotifyGoldGain(victim, gold);

					Wallet.Cash += gold;
                    Wallet.TotalCash += gold;
					return KillState.MinionAssist;
				}
				else if (victim.EntityType == EType.Tower)
				{
					Exp += victim.GetGivenExp(RewardKillState.Assist) + teamGivenExp;
					var gold = victim.GetGivenGold(RewardKillState.Assist) + teamGivenCash;

				    NotifyGoldGain(victim, gold);

				    Wallet.Cash += gold;

					Wallet.TotalCash += gold;
					return KillState.TowerAssist;
				}
                else
                {
                    // Otherwise only the team share is paid, and the result is Victim.
                    if (teamGivenCash != 0)
                    {
                        NotifyGoldGain(victim, teamGivenCash);
                        Wallet.Cash += teamGivenCash;
                        Wallet.TotalCash += teamGivenCash;
                    }

                    if(teamGivenExp!=0)
                    {
                        Exp += teamGivenExp;
                    }
                }
			}

			return KillState.Victim;
		} 

        private void NotifyGoldGain(IEntityControllable victim, float value)
        {
            if(onGetGoldFromEnemy != null) 
                onGetGoldFromEnemy(victim, value, this);
        }

		/// <summary>
		/// Classifies a kill like UpdateEntityDeath but pays nothing. It still records lastVictim
		/// and lastKillTime, so a follow-up UpdateEntityDeath for the same victim within five
		/// seconds returns None.
		/// </summary>
		public KillState CheckKillState(IEntityControllable victim, IAttackerControllable attacker)
		{
            if (victim == null || attacker == null || victim.EntityTeam == EntityTeam || victim.Id == Id)
            {
                return KillState.None;
            }
			if (lastVictim != null && lastVictim.Id == victim.Id && Time.time - lastKillTime < 5f)
			{
				return KillState.None;
			}
			lastKillTime = Time.time;
			lastVictim = victim;

			if (attacker.Equals (this))
			{
				switch (victim.EntityType)
				{
					case EType.Hero:
						return KillState.Killer;

					case EType.Minion:
					case EType.Worker:
						return KillState.MinionKiller;
						
					case EType.Monster:
						return KillState.MinionKiller;

					case EType.Chest:
						return KillState.None;

					case EType.Tower:
					case EType.Base:
						return KillState.TowerKiller;
				}

			}
			else
			{
				var MINION_ASSIST_MAX_DIST_SQUARED = 8 * 8;
				var sqrDist = (victim.Position - Position).sqrMagnitude;
				if (victim.EntityType == EType.Hero && attacker.EntityType == EType.Hero && (victim as Hero).HasAttackerOnHitList(this))
				{
					return KillState.Assist;
				}
				else if (State != EntityState.Dead && victim.EntityType == EType.Minion && sqrDist < MINION_ASSIST_MAX_DIST_SQUARED)
				{
					return KillState.MinionAssist;
				}
				else if (victim.EntityType == EType.Tower)
				{
					return KillState.TowerAssist;
				}
			}

			return KillState.Victim;
		}

		public override int GetGivenExp (RewardKillState rewardState)
		{
			
			LevelSettings levelSetting = Level.Settings;
			if (rewardState == RewardKillState.Kill)
			{
				// Example: 20 per level at Lvl 5 plus a base of 100 gives 200. A streak of 3 with
				// finishKillingSpree at 30 adds 90, for 290. The Team state gives no experience.
				int exp = levelSetting.perPlayerLevelKillExp * Lvl + levelSetting.perPlayerBaseKillExp;
				if (KillsInRow > 1)
					exp += KillsInRow * levelSetting.finishKillingSpree;

				return exp;
			}
			else if (rewardState == RewardKillState.Assist)
				return levelSetting.perPlayerLevelAssistExp * Lvl + levelSetting.perPlayerBaseAssistExp;
			return 0;
		}

		public override float GetGivenGold(RewardKillState rewardState)
		{
			InventorySettings invSett = InventorySettings.currentInstance;
            
			if (rewardState == RewardKillState.Kill)
			{
			   	float gold = invSett.perPlayerLevelKillCash * Lvl + invSett.perPlayerBaseKillCash;
				if (KillsInRow > 1)
					gold += KillsInRow * invSett.finishKillingSpree;

				return gold;
			}
			else if (rewardState == RewardKillState.Assist)
			{
				return invSett.perPlayerLevelAssistCash * Lvl + invSett.perPlayerBaseAssistCash;
			}
			else if (rewardState == RewardKillState.Team)
			{
				// The team share is a flat amount, independent of level.
				return invSett.teamCashPerPlayerKilled;
			}

			return 0;
		}
	#endregion

	#region PROPERTIES_COMMON
		public HeroInitValues InitValues
		{
			 get {return initVals;}
		}
		
		public float Mana
		{
			get { return mana.FullValue; }
		}

		public float MaxMana
		{
			get { return mana.MaxFullValue; }
		}

		public float LostMana
		{
			get { return mana.LostValue; }
			set {
				// Negative values are clamped to 0, so mana can never exceed its maximum through
				// this setter.
				if (value < 0) value = 0;
				mana.LostValue = value;
			}
		}

		public float ManaRegen
		{
			get { return manaRegen.FullValue; }
		}

		public override float AttackRange
		{
			get
			{
				// A disarmed hero reports range 0.
				if (IsDisarmed) return 0;
				return base.AttackRange;
			}
		}

		public float AbilityPower
		{
			get { return abilityPower.FullValue; }
		}

		public float AbilityPowerBase
		{
			get { return abilityPower.BaseValue; }
		}

		public List<EntityBoost> AbilityPowerBoosts
		{
			get { 
				// Boosts are checked before the list is returned.
				abilityPower.BoostCheck ();
				return abilityPower.Boosts;
			}
		}

		public override bool IsSilenced
		{
			get { return !(silencePref.FullValue == 0); }
		}
		public bool IsNegativeSilenced
		{
			// Judged by the first silence boost only.
			get { return IsSilenced && !(silencePref.Boosts[0].isPositive); }
		}
		/// <summary>
		/// Includes the stance entries, so it is 4 plus 4 per stance.
		/// </summary>
		public int GetSkillCount()
		{
			return skills.Length;
		}
		
		public override Skill GetSkill(int id)
		{
			if (skills == null || id < 0 || id >= skills.Length)
				return null;
			return skills[id];
		}

        public IInventory<ISlot<IBaseItem>> ConsumableInventory
        {
            get
            {
                return _consumableInventory;
            }
        }

        public IInventory<ISlot<IBaseItem>> Inventory
        {
            get
            {
                return _inventory;
            }
        }

	    public IWallet Wallet { get; private set; }
	    
		public Score GetScore()
		{
			return score;
		}
		
		public Score Score
		{
			get { return score; }
			set { score = value; }
		}

		public int KillsInRow {get; set; }
		
		public int KillsInShortTime
		{
			get { return killTimeCounter; }
		}
		
		public HeroStyle Style
		{
			get { return style; }
		}

		public override EntityState State
		{
			get { return state; }
			set
			{
				// Setting the same state again is ignored, except for Cast and for Run with a
				// move-speed boost, which re-fire so the animation can restart or change speed.
				if (state == value && 
				    (state != EntityState.Run || MoveSpeedBoostValue == 0) && 
				    state != EntityState.Cast)
				    return;
                // lastStateChangeTime and lastState change only on a real transition.
                if (state != value)
                {
                    lastStateChangeTime = Time.time;
                }
				FireOnEntityStateChange(state, value);
				UpdateAnimation(state, value);
                if(state != value)
				    lastState = state;
				state = value;
			}
		}
		
		protected override void UpdateAnimation (EntityState before, EntityState after)
		{
			AnimStateBoosts animStateBoost = AnimStateBoosts.None;
			float animationSpeed = 1f;
			if (after == EntityState.Attack)
			{
				// The attack animation plays at 1/AttackInterval, at least 1: an interval of 0.5
				// gives 2, while an interval of 2 is clamped to 1.
				animationSpeed = 1 / AttackInterval;
				if (animationSpeed < 1) animationSpeed = 1f;
			}
			else if (after == EntityState.Run)
			{
                // A snared hero shows the Stay animation instead of Run.
                if (IsSnared)
                {
                    after = EntityState.Stay;
                }
                else
                {
				    // Speed relative to base: above 1.2 picks the fast-move variant and below 0.8
				    // the slow-move one, so 1.3 is FastMove.
				    animationSpeed = MoveSpeed / MoveSpeedBaseValue;
                    if (animationSpeed > 1.2f) animStateBoost = AnimStateBoosts.FastMove;
                    if (animationSpeed < 0.8f) animStateBoost = AnimStateBoosts.SlowMove;
                }
				
			}
			
			if (animationController != null)
			{
				if (after == EntityState.Cast)
				{
					int skillId = 0;
					if (LastCastedSkill == null)
					{
						DebugManager.LogWarning ("Got Cast state but no info about Casted skill", this);
					}
					else
					{
						skillId = LastCastedSkill.MyId;
					}
					// Casting from Run with a skill that allows it keeps the run animation, with
					// the skill id passed along.
					if (before == EntityState.Run && (LastCastedSkill == null || LastCastedSkill.CanBeCastedInRun))
					{
						animationController.SetState((byte)(EntityState.Run), animationSpeed, skillId, Stance, animStateBoost);
					}
					else
					{
					   animationController.SetState ((byte)after, animationSpeed, skillId, Stance, animStateBoost);
					}
				}
				else
					animationController.SetState ((byte)after, animationSpeed, -1, Stance, animStateBoost);
			}
		}
		
		public int Stance
		{
			get { return stance; }
			// The stance event receives the old and new values before the field changes, then the
			// animation is refreshed with the new stance.
			set {if (value != stance)
				{
					if (onStanceChange != null)
                        onStanceChange(this, stance, value);
					stance = value;
					UpdateAnimation (State, State);
				}
			}
		}
		
		public float TeleportCastTime
		{
			get { return teleportCastTime; }
		}

		public float TeleportTimeLeft
		{
			get {
				if (teleportBeginTime == 0)
				{
					return float.PositiveInfinity;
				}
				else
				{
					// Example: begun at 10 with a cast time of 5, at time 12 it returns 3. It goes
					// negative once the time is exceeded.
					return teleportCastTime - Time.time + teleportBeginTime;
				}
			}
		}

		public float LastCastTime
		{
			get { return lastCastTime; }
		}

		protected override void OnPreferenceChange(Assets._Common.Statistics boost)
		{
			base.OnPreferenceChange(boost);
            // Mana regen and max mana change both their base value and their per-level boost, so
            // percentage bonuses also apply to future levels. Ability power only takes a flat
            // addition.
            float bvmr = manaRegen.BaseValue;
            float lvlmr = level.AfterLvlBoost.GetStatistic(StatisticType.ManaRegen).Value;
            UpdateByStatValOrPercentVal(boost.GetStatistic(StatisticType.ManaRegen), ref bvmr, ref lvlmr, 1f);
            manaRegen.BaseValue = bvmr;
            level.AfterLvlBoost.GetStatistic(StatisticType.ManaRegen).Value = lvlmr;

            float maxMana = mana.MaxBaseValue;
            float maxManaLvl = level.AfterLvlBoost.GetStatistic(StatisticType.Mana).Value;
            UpdateByStatValOrPercentVal(boost.GetStatistic(StatisticType.Mana), ref maxMana, ref maxManaLvl, 1f);
            mana.MaxBaseValue = maxMana;
            level.AfterLvlBoost.GetStatistic(StatisticType.Mana).Value = maxManaLvl;
            
            abilityPower.BaseValue += boost.GetStatistic(StatisticType.AbilityPower).Value;
		}

        protected override void UpdateByStatValOrPercentVal(Statistic stat, ref float value, ref float lvlUpVal, float factor = 1f)
        {
            base.UpdateByStatValOrPercentVal(stat, ref value, ref lvlUpVal, factor);
            if (!stat.GivesPercent)
                return;
            // Percentage stats scale the hero's current base plus level growth. Example: max mana
            // 300, 20 per level, Lvl 6 gives 400; a 0.1 stat adds 40 now and 2 per level. Other
            // stat types are left to the base method.
            float currentTypeValue = 0; float lvlUpTypeValue = 0;
            switch (stat.Type)
            {
                case StatisticType.Mana:
                    currentTypeValue = initVals.maxMana + (initVals.afterLvlBoost.maxMana * (Lvl - 1));
                    lvlUpTypeValue = initVals.afterLvlBoost.maxMana;
                    break;
                case StatisticType.ManaRegen:
                    currentTypeValue = initVals.manaRegen + (initVals.afterLvlBoost.manaRegen * (Lvl - 1));
                    lvlUpTypeValue = initVals.afterLvlBoost.manaRegen;
                    break;
                default:
                    return;
            }
            value += currentTypeValue * stat.Value * factor;
            lvlUpVal += lvlUpTypeValue * stat.Value * factor;
        }


		public override void OnBoostRecieve (EntityBoost boost)
		{
			base.OnBoostRecieve (boost);
			switch (boost.type)
			{	
				case BoostType.ManaRegen:
					manaRegen.AddBoost (boost);
					break;
				case BoostType.Mana:
					mana.AddBoost (boost);
					break;
				case BoostType.AbilityPower:
					abilityPower.AddBoost(boost);
					break;
				case BoostType.Silenced:
					silencePref.AddBoost (boost);
					break;
                case BoostType.None:
                    // A BoostType.None boost whose name contains this text turns thief mode on. It
                    // is removed again through the ThiefMode setter.
                    if (boost.name.Contains("Enemy intel"))
                    {
                        thiefBoost = boost;
                        ThiefMode = true;
                    }
                    break;
			}
		}
		
		public override void OnBoostRemove (EntityBoost boost)
		{
			base.OnBoostRemove (boost);
			switch (boost.type)
			{	
				case BoostType.ManaRegen:
					manaRegen.RemoveBoost (boost);
					break;
				case BoostType.Mana:
					mana.RemoveBoost (boost);
					break;
				case BoostType.AbilityPower:
					abilityPower.RemoveBoost(boost);
					break;
				case BoostType.Silenced:
					silencePref.RemoveBoost (boost);
					break;
			}
		}
		
		public override System.Collections.Generic.IEnumerable<EntityBoost> AllCollectedBoosts
		{
			get
			{
				// Adds the non-empty mana regen, mana and silence boost lists to the base list.
				var retEnum = base.AllCollectedBoosts;

				if (manaRegen.Boosts.Count > 0)
					retEnum = retEnum.Concat(manaRegen.Boosts);

				if (mana.Boosts.Count > 0)
					retEnum = retEnum.Concat(mana.Boosts);

				if (silencePref.Boosts.Count > 0)
					retEnum = retEnum.Concat(silencePref.Boosts);

				return retEnum;
			}
		}
		
		#endregion

	#region HIT LIST
	public override float ReceiveHit(float dmg, IAttackerControllable attacker, Skill skill)
	{
		float result = base.ReceiveHit(dmg, attacker, skill);
		// Only hits dealing more than 1 damage are recorded.
		if (result > 1)
		{
			bool f = false;
			for (int i = 0; i < hitList.Count; i++)
			{
				// Entries more than 8000 SyncTools.Time units old are dropped; i steps back so the
				// next entry is not skipped.
				if (hitList[i].time + 8000 < SyncTools.Time)
				{
					hitList.RemoveAt(i);
					i--;
				}
				else if (hitList[i].hitter.Id == attacker.Id)
				{
					// A repeat attacker's entry gets a new time and the summed damage, so each
					// attacker has at most one entry.
					var j = hitList[i];
					j.time = SyncTools.Time;
					j.dmg += result;
					hitList[i] = j;
					f = true;
				}
			}
			if (!f)
			{
				HitInfo newHit = new HitInfo();
				newHit.hitter = attacker;
				newHit.time = SyncTools.Time;
				newHit.dmg = result;

				hitList.Add(newHit);
			}
			
		}
		return result;
	}

	public List<HitInfo> HitList
	{
		get { return hitList; }
	}

	public bool HasAttackerOnHitList(IAttackerControllable attacker)
	{
		// Checks entries as stored, without an age filter.
		foreach (var i in hitList)
		{
			if (i.hitter.Id == attacker.Id)
			{
				return true;
			}
		}

		return false;
	}

    public IHeroControllable LastHeroHitter
    {
        get
        {
            
            // Picks the most recent hit from a hero within the last 15000 SyncTools.Time units, or
            // null if there is none.
            HitInfo result = null;
            foreach(var hit in hitList)
            {
                if (hit.hitter.EntityType != EType.Hero)
                    continue;
                if (hit.time <= SyncTools.Time - 15000)
                    continue;
                if (result == null || hit.time > result.time)
                    result = hit;
            }

            return result != null ? result.hitter as IHeroControllable : null;
        }
        set{}
    }
	#endregion

    public Skill SkillInQueue
    {
        get;
        set;
    }

    public IBaseItem ItemInQueue
    {
        get;
        set;
    }

    public EnergyType SkillEnergyType 
    {
        get
        {
            return initVals.energyType;
        }
    }

    public HeroFightStyle FightStyle
    {
        get 
        {
            return initVals.fightStyle;
        }
    }

    public override WeaponType WeaponType
    {
        get
        {
            // Ranged fight style maps to a ranged weapon; every other style maps to melee.
            return initVals.fightStyle == HeroFightStyle.Range ? WeaponType.Range : WeaponType.Melee;
        }
    }

	public int AviableSkillPoints
	{
		get
		{
			// Example: at Lvl 5 with the first three skills at levels 2, 1 and 1, it returns 1.
			return Lvl - skills[0].Level - skills[1].Level - skills[2].Level;
		}
	}

	public bool SkinLoaded
	{
		get; 
		set;
	}
    public bool ThiefMode 
    { 
        get
        {
            return thiefMode;
        }

        set
        {
            // Repeat assignments do nothing. Turning thief mode off removes the stored boost, and
            // turning it on cancels teleport when this side is the entity master.
            if (value == thiefMode)
            {
                return;
            }
            thiefMode = value;
            if (!thiefMode && thiefBoost != null)
            {
                OnBoostRemove(thiefBoost);
            }
            if(thiefMode && controller.IsEntityMaster)
            {
                (controller as HeroMasterController).CancelTeleport();
            }
        }
    }

    public void PickUpDrop(Drop drop)
    {
        return;
    }

    public string CharacterName
    {
        get 
        { 
            return initVals.entityName;
        }
    }

    protected IHeroControllable thisHero
    {
        get
        {
            return controller.Entity as IHeroControllable;
        }
    }

    public HeroVisual HeroVisual
    {
        get
        {
            return heroVisual;
        }
    }

    public HeroItemPreferences HeroItemPreferences
    {
        get
        {
            return heroItemPreferences;
        }
    }

    public HeroParams HeroProfileParams
    {
        get
        {
            return heroProfileParams;
        }
    }

    public bool NotUsingUltimateSkill
    {
        get 
        {
            return initVals.notUsingUltimateSkill;
        }
    }
}
