/*
 * Lets HeroMasterController drive a hero the same way in both modes: in multiplayer it holds a
 * HeroSender around the Hero, otherwise the Hero itself.
 */
using System.Collections.Generic;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;
using Assets._Skins;
using UnityEngine;

/// <summary>
/// A player's or bot's hero: mana, skills, inventories, teleport, kill streaks.
/// </summary>
public interface IHeroControllable : IMoverControllable
{
	bool CanTeleport { get; }
	bool IsControlledByLocalInput { get; }
	/// <summary>
	/// While set, the controller ignores hits unless they force damage.
	/// </summary>
	bool IsInOwnerMode { get; set; }
	/// <summary>
	/// The controller respawns a dead hero once this reaches zero or below.
	/// </summary>
	float TimeLeftToRespawn { get; }
	HeroItemPreferences HeroItemPreferences { get; }
	/// <summary>
	/// The controller passes the spawn point; when TeleportTimeLeft reaches zero, the hero is moved
	/// there.
	/// </summary>
	void StartTeleport(Vector3 pos, float time = 5f);
	void UseItem(Assets._Inventory.New.Item item, int itemIndex, Assets._Controller.Dispatcher.SkillParams param = null);
	void SetSkillLvl(int skillId, int level);
	KillState UpdateEntityDeath(IEntityControllable victim, IAttackerControllable attacker);
	KillState CheckKillState(IEntityControllable victim, IAttackerControllable attacker);
	float Mana { get; }
	float MaxMana { get; }
	/// <summary>
	/// Mana used so far; the controller lowers it by ManaRegen per second and keeps it between 0
	/// and MaxMana, except for Rage.
	/// </summary>
	float LostMana { get; set; }
	float ManaRegen { get; }
	float AbilityPower { get; }
	float AbilityPowerBase { get; }
	List<EntityBoost> AbilityPowerBoosts { get; }
	bool IsNegativeSilenced { get; }
	HeroStyle Style { get; }
	int GetSkillCount();
	IInventory<ISlot<IBaseItem>> ConsumableInventory { get; }
	IInventory<ISlot<IBaseItem>> Inventory { get; }
	IWallet Wallet { get; }
	Score Score { get; set; }
	int KillsInRow { get; set; }
	int KillsInShortTime { get; }
	Score GetScore();
	float TeleportCastTime { get; }
	float TeleportTimeLeft { get; }
	List<HitInfo> HitList { get; }
	int Stance { get; set; }
	bool HasAttackerOnHitList(IAttackerControllable attacker);
	Skill SkillInQueue { get; set; }
	IBaseItem ItemInQueue { get; set; }
	EnergyType SkillEnergyType { get; }
	HeroFightStyle FightStyle { get; }
	int AviableSkillPoints { get; }
	/// <summary>
	/// The hero clears this itself once the thief boost has run out.
	/// </summary>
	bool ThiefMode { get; set; }
	void PickUpDrop(Drop drop);
	string CharacterName { get; }
	HeroParams HeroProfileParams { get; }
	bool NotUsingUltimateSkill { get; }
}
