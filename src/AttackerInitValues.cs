/*
 * Serializable data that adds damage, attack speed and range, mana, ability power and shoot offset
 * to EntityInitValues.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

[System.Serializable]
public class AttackerInitValues : EntityInitValues
{
	//*************Attack params
	public float damage;
	public float attackSpeed;
	public float attackRange;
	public float maxMana;
	public float manaRegen;
	public float abilityPower;
	public Vector3 shootOffset;
	public AttackPowerType powerType;
}
