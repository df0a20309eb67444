/*
 * Serializable setup data shared by entities: life, armor, visibility, magic resistance, gold and
 * experience rewards, and a per-level boost. The localized name and description fields are kept
 * out of JSON. Their properties fall back to entityName and description when IsEmptyOrNull holds
 * for the localized text.
 */
using System;
using Assets._Controllable._EntityPreferences;
using Pathfinding.Serialization.JsonFx;

[Serializable]
public class EntityInitValues
{
	//************Global params
	public string entityName;
	public string codeName;
	public float armor;
	public float maxLife;
	public float lifeRegen;
	//************Visibility params
	public float visibilityRange;
	//************Stats
	public float magicResistance;
	/// <summary>
	/// HeroInitValues builds its stat tables only while this is set.
	/// </summary>
	public PreferenceBoost afterLvlBoost;
	//************Rules
	public bool isInvisibleForEnemies;
	//************Description
	public string description;
	//***********Gold and exp init values
	public GoldInitValues goldValues;
	public ExpInitValues expValues;
	//***********Localization
	[JsonIgnore]
	public string localizedEntityName;
	[JsonIgnore]
	public string LocalizedEntityName { get { return localizedEntityName.IsEmptyOrNull() ? entityName : localizedEntityName; } set { localizedEntityName = value; } }
	[JsonIgnore]
	public string localizedDescription;
	public string LocalizedDescription { get { return localizedDescription.IsEmptyOrNull() ? description : localizedDescription; } set { localizedDescription = value; } }
	public string dataPackage;
	public string lobbyDataPackage;
}
