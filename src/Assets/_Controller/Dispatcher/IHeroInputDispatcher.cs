using Assets._Common;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Controller.Dispatcher
{
	/// <summary>
	/// Carries the local player's orders to the hero: straight to it in a local game, through the
	/// game master in a network game.
	/// </summary>
	public interface IHeroInputDispatcher
	{
		IHeroControllable Hero { get; }
		SkillParams EmptySkillParams { get; }
		void Initialize();
		void UpdateDispatcher();
		void MoveToPositionOnMap(Vector3 position);
		void AttackTarget(IEntityControllable target);
		void AttackNextTarget(EType type);
		void UseSkill(Skill skill, SkillParams param);
		void UseSkill(Skill skill, IEntityControllable target);
		void UseItem(Id itemId, int slotId, SkillParams param);
		void BuyItem(Assets._Shop.IShop shop, Id itemId);
		void IncreaseSkillLvl(int skillIndex);
		void Teleport();
		void PickUpDrop(Drop drop);
	}
}
