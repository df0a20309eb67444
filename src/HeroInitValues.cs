/*
 * Setup data for heroes: skin, style, skill names and stances, on top of the movement and attack
 * values. Two stat tables are built lazily from it, one from the base fields and one from
 * afterLvlBoost, and each is filled once and guarded by its own flag. Both tables are built only
 * while afterLvlBoost is set. The equipment available out of game is filtered from InitDataManager
 * on first read and cached, and the cached members are kept out of JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Common;
using Assets._Debug;
using Assets._OutGame;
using Assets._Skins;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

[Serializable]
public class HeroInitValues : MoveAttackerInitValues
{
	public string skinName;
	public HeroStyle style;
	public HeroFightStyle fightStyle;
	public EnergyType energyType;
	[JsonIgnore]
	public HeroParams SkinParams { get; set; }
	public bool notUsingUltimateSkill;
     //*********** Skills
    public string skill1;
    public string skill2;
    public string skill3;
    public string skill4;

    public string[] skillStances1;
    public string[] skillStances2;
    public string[] skillStances3;
    public string[] skillStances4;

	public bool isUsedInGame = true;//To exclude from character lists

	public HeroInitValues()
	{
		// The stat tables start empty here and are filled on the first read of BaseHeroStats or
		// LevelUpHeroStats.
		SkinParams = new HeroParams();
        _baseHerStatistics = new Statistics();
        _levelUpHeroStats = new Statistics();
	}
	
	[JsonIgnore]
    public List<EquipmentItem> HeroOutGameAvilableItems
    {
        get
        {
            if (_characterOutGameAvilableItems == null)
            {
                // Keeps items whose HeroDefId matches this hero's entityName, plus items with no
                // HeroDefId; the list is cached, so later inventory changes are not picked up.
                _characterOutGameAvilableItems = InitDataManager.instance.OutGameInventoryItems.Where(
                        item => item.HeroDefId == entityName || item.HeroDefId.IsEmptyOrNull()).ToList();
            }

            return _characterOutGameAvilableItems;
        }
    }

    [JsonIgnore]
    public Statistics BaseHeroStats
    {
        get
        {
            // Base stats come from this object's own fields, but the table stays empty until
            // afterLvlBoost is set.
            if (!_isInitedStats && afterLvlBoost != null)
            {
                InitHeroStats();
            }

            return _baseHerStatistics;
        }
    }

    [JsonIgnore]
    public Statistics LevelUpHeroStats
    {
        get
        {
            if (!_isInitedLevelUpStats && afterLvlBoost != null)
            {
                InitLevelUpHeroStats();
            }

            return _levelUpHeroStats;
        }
    }

	public void InitHeroStats()
    {
        if (afterLvlBoost == null)
        {
            DebugManager.LogError("afterLvlBoost is not initialized!");
            return;
        }

        // Without this guard, a second call would add every stat again.
        if (_isInitedStats)
        {
            return;
        }

	    _baseHerStatistics.AddStat(new Statistic(StatisticType.Armor, armor));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.AttackRange, attackRange));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.AttackSpeed, attackSpeed));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.Damage, damage));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.Health, maxLife));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.HealthRegen, lifeRegen));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.MagicResist, magicResistance));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.Mana, maxMana));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.AbilityPower, abilityPower));
        // Cooldown reduction and vampirism have no base field and start at 0.
        _baseHerStatistics.AddStat(new Statistic(StatisticType.CooldownReduction, 0));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.ManaRegen, manaRegen));
        // moveSpeed comes from MoveAttackerInitValues.
        _baseHerStatistics.AddStat(new Statistic(StatisticType.MovementSpeed, moveSpeed));
        _baseHerStatistics.AddStat(new Statistic(StatisticType.Vampirism, 0));

        _isInitedStats = true;
    }

    public void InitLevelUpHeroStats()
    {
        if (afterLvlBoost == null)
        {
            DebugManager.LogError("afterLvlBoost is not initialized!");
            return;
        }

        if (_isInitedLevelUpStats)
        {
            return;
        }

        _levelUpHeroStats.AddStat(new Statistic(StatisticType.Armor, afterLvlBoost.armor));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.AttackRange, afterLvlBoost.attackRange));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.AttackSpeed, afterLvlBoost.attackSpeed));
        // The boost's attack field feeds the Damage stat.
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.Damage, afterLvlBoost.attack));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.Health, afterLvlBoost.maxLife));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.HealthRegen, afterLvlBoost.lifeRegen));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.MagicResist, afterLvlBoost.magicResistance));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.Mana, afterLvlBoost.maxMana));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.AbilityPower, afterLvlBoost.abilityPower));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.ManaRegen, afterLvlBoost.manaRegen));
        // Cooldown reduction has no per-level field and stays at 0.
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.CooldownReduction, 0));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.MovementSpeed, afterLvlBoost.moveSpeed));
        _levelUpHeroStats.AddStat(new Statistic(StatisticType.Vampirism, afterLvlBoost.vampirism));

        _isInitedLevelUpStats = true;
    }

    //**************Personal parameters********************
    [JsonIgnore]
    private List<EquipmentItem> _characterOutGameAvilableItems;
    //*************Initialization params********************
    [JsonIgnore]
    private Statistics _baseHerStatistics;
    [JsonIgnore]
    private Statistics _levelUpHeroStats;
    [JsonIgnore]
    private bool _isInitedStats;
    [JsonIgnore]
    private bool _isInitedLevelUpStats;
}

/// <summary>
/// Pairs a stat type with its starting value and its per-level increase.
/// </summary>
public class HeroStat 
{
    public StatisticType StatType;
    public float StatValue;
    public float StatLevelUpValue;

    public HeroStat()
    {
    }

    public HeroStat(StatisticType statType, float statValue, float statLevelUpValue)
    {
        this.StatType = statType;
        this.StatValue = statValue;
        this.StatLevelUpValue = statLevelUpValue;
    }
}
