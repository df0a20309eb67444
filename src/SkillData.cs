using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using UnityEngine;

/// <summary>
/// The init data of one skill: costs, ranges, boosts, spawns and the statistics its description
/// lists. Skills copy it and raise the values level by level with afterLevelUpgrade.
/// </summary>
[Serializable]
public class SkillData
{
	/// <summary>
	/// What one level adds to the skill's values.
	/// </summary>
	[Serializable]
	public class AfterLevelUpgrade
	{
		public float manaCost;
		public float coolDown;
		public float range;
		public float explosionRange;
		public float additionalBullets;
		public float workTime;
	}

	public string skillName;
	public string description;
	public SkillType type;
	public int maxLevel = 4;

	public float manaCost;
	public float coolDown;
	public float castTime;
	public float range;
	public float secondaryRange;
	public float explosionRange;
	public int additionalBullets;
	public float workTime;
	public float abilityScale;
	public bool canBeCastedInRun;
	public BehaviourAfterCast behaviourAfterCast;

	public EntitySkillEffect casterEffect;
	public EntitySkillEffect targetEffect;
	public AbilitySkillEffect[] allyAbilityEffect;
	public AbilitySkillEffect[] enemyAbilityEffect;

	public string scriptableSkill;
	public string passiveSkill;
	public string skillDataPackage;
	public string spawnUnit;
	public string[] usedSpawns;

	public SkillCustomizationData[] customization = new SkillCustomizationData[0];
	public List<ScriptableSkillStatistic> scriptableSkillStats = new List<ScriptableSkillStatistic>();
	public AfterLevelUpgrade afterLevelUpgrade = new AfterLevelUpgrade();

	[NonSerialized]
	private Texture2D icon;

	public Texture2D Icon
	{
		get { return icon; }
		set { icon = value; }
	}

	public int MaxLevel
	{
		get { return maxLevel; }
	}

	public string LocalizedSkillName
	{
		get { return LanguageManager.GetLocalizedString(skillName); }
	}

	public string LocalizedDescription
	{
		get { return LanguageManager.GetLocalizedString(description); }
	}

	public List<ScriptableSkillStatistic> ScriptableSkillStats
	{
		get { return scriptableSkillStats; }
	}

	/// <summary>
	/// The first statistic of the type; throws when the skill lists none.
	/// </summary>
	public ScriptableSkillStatistic FindScriptableStatistic(SkillDescriptionStatisticType type)
	{
		ScriptableSkillStatistic statistic = scriptableSkillStats.FirstOrDefault(s => s.Type == type);
		if (statistic == null)
			throw new KeyNotFoundException("Skill " + skillName + " has no statistic " + type);
		return statistic;
	}

	/// <summary>
	/// The statistic lines of the description, one after another.
	/// </summary>
	public string ToString(OutGameDisplayType displayType, AbilityCalculator.InterpretationData interpretationData)
	{
		StringBuilder builder = new StringBuilder();
		foreach (ScriptableSkillStatistic statistic in scriptableSkillStats)
			builder.Append(statistic.ToString(displayType, this, null, null, interpretationData));
		return builder.ToString();
	}

	/// <summary>
	/// The statistic lines for the skill an equipment item of this type gives (a bomb or a
	/// potion), shown outside a match: there is no caster to read formula values from.
	/// </summary>
	public string ToString(OutGameDisplayType displayType, Galmetec.ServerEngine.Client.Model.EquipmentItemType itemType)
	{
		return ToString(displayType, null);
	}

	public override string ToString()
	{
		return skillName;
	}
}
