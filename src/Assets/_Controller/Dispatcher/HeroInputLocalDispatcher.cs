using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;
using UnityEngine;

namespace Assets._Controller.Dispatcher
{
	/// <summary>
	/// Gives the orders straight to the hero, in a game without a network.
	/// </summary>
	public class HeroInputLocalDispatcher : HeroInputDispatcherBase
	{
		protected override void MoveJoystick(Vector3 direction)
		{
			CancelTeleport();
			Hero.DirectionOfJoy = direction;
		}

		public override void MoveToPositionOnMap(Vector3 position)
		{
			if (Hero == null || !Hero.IsAlive)
				return;
			CancelTeleport();
			// A walk order leaves the fight: the hero runs, and a running hero picks no new target.
			Hero.AttackTarget = null;
			Hero.MoveTargetPosition = position;
			if (Hero.State == EntityState.Idle || Hero.State == EntityState.Attack)
				Hero.State = EntityState.Run;
		}

		public override void AttackTarget(IEntityControllable target)
		{
			if (Hero == null || !Hero.IsAlive || target == null || !Hero.CanTargetEnemy(target))
				return;
			CancelTeleport();
			Hero.AttackTarget = target;
		}

		/// <summary>
		/// Casts only a skill that is ready and affordable.
		/// </summary>
		public override void UseSkill(Skill skill, SkillParams param)
		{
			if (Hero == null || skill == null || !Hero.IsAlive || Hero.IsCastingBlockedByBoostsOrDeath || !skill.IsActivable)
				return;
			if (skill.ManaCost > Hero.Mana)
				return;
			CancelTeleport();
			Hero.UseSkill(skill, param ?? EmptySkillParams);
		}

		public override void UseItem(Id itemId, int slotId, SkillParams param)
		{
			if (Hero == null || !Hero.IsAlive || Hero.ConsumableInventory == null)
				return;
			ItemSlot slot = Hero.ConsumableInventory.GetSlot(slotId) as ItemSlot;
			if (slot == null || slot.Item == null || (itemId != null && slot.ItemId != null && !slot.ItemId.Equals(itemId)))
				return;
			Hero.UseItem(slot.Item, slotId, param);
		}

		/// <summary>
		/// A consumable goes to the consumable inventory, any other item to the inventory.
		/// </summary>
		public override void BuyItem(Assets._Shop.IShop shop, Id itemId)
		{
			IBaseItem item = PersistentSingleton<InitDataManager>.instance.GetItemById(itemId);
			if (Hero == null || shop == null || item == null)
				return;
			shop.Buy(itemId, Hero.Wallet, item.ItemType == ItemType.ConsumableItem ? Hero.ConsumableInventory : Hero.Inventory);
		}

		public override void IncreaseSkillLvl(int skillIndex)
		{
			if (Hero == null || !InputController.IsSkillAvailable(skillIndex, Hero))
				return;
			Skill skill = Hero.GetSkill(skillIndex);
			if (skill != null)
				Hero.SetSkillLvl(skillIndex, skill.Level + 1);
		}

		public override void Teleport()
		{
			HeroMasterController controller = Hero != null ? Hero.Controller as HeroMasterController : null;
			if (controller != null)
				controller.Teleport(teleportCastTime);
		}

		public override void PickUpDrop(Drop drop)
		{
			if (Hero != null && drop != null)
				Hero.PickUpDrop(drop);
		}

		private void CancelTeleport()
		{
			HeroMasterController controller = Hero.Controller as HeroMasterController;
			if (controller != null && Hero.State == EntityState.Teleport)
				controller.CancelTeleport();
		}
	}
}
