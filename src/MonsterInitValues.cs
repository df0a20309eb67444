/// <summary>
/// Values of a neutral monster: a copy of another unit's values that the monster then adjusts.
/// </summary>
[System.Serializable]
public class MonsterInitValues : MoveAttackerInitValues
{
	/// <summary>
	/// Declaring the copying constructor removes the implicit parameterless one, so this keeps new
	/// MonsterInitValues() available.
	/// </summary>
	public MonsterInitValues()
	{
	}

	/// <summary>
	/// Assigns each listed value from source one by one; any field not assigned below keeps its
	/// default in the new object.
	/// </summary>
	public MonsterInitValues(MoveAttackerInitValues source)
	{
		// A null source gives the same result as the parameterless constructor.
		if (source == null)
			return;
		entityName = source.entityName;
		codeName = source.codeName;
		armor = source.armor;
		maxLife = source.maxLife;
		lifeRegen = source.lifeRegen;
		visibilityRange = source.visibilityRange;
		magicResistance = source.magicResistance;
		afterLvlBoost = source.afterLvlBoost;
		isInvisibleForEnemies = source.isInvisibleForEnemies;
		description = source.description;
		goldValues = source.goldValues;
		expValues = source.expValues;
		dataPackage = source.dataPackage;
		lobbyDataPackage = source.lobbyDataPackage;
		damage = source.damage;
		attackSpeed = source.attackSpeed;
		attackRange = source.attackRange;
		maxMana = source.maxMana;
		manaRegen = source.manaRegen;
		abilityPower = source.abilityPower;
		shootOffset = source.shootOffset;
		powerType = source.powerType;
		moveSpeed = source.moveSpeed;
	}
}
