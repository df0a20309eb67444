/*
 * Turns hero orders into network commands for NetworkManager.SendPlayerCommands instead of acting
 * on the hero here. Each order packs its arguments for Send, which drops the order when there is
 * no hero or no network manager. Skill and item orders pass their aiming through ParamsToArgs, and
 * UseItem puts the item id in front of those values. Picking up a drop is the one order applied
 * directly to the local hero.
 */
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets._Controller.Dispatcher
{
	/// <summary>
	/// Sends the orders to the game master as player commands: key 0 the command, key 1 the hero
	/// id, then its arguments from key 2 on.
	/// </summary>
	public class HeroInputNetworkDispatcher : HeroInputDispatcherBase
	{
		private void Send(CommandAction action, params object[] args)
		{
			// With no hero or no NetworkManager the order is dropped without any notice.
			if (Hero == null || NetworkManager.instance == null)
				return;
			Hashtable command = new Hashtable();
			command[(byte)0] = (byte)action;
			command[(byte)1] = Hero.Id;
			// Arguments take keys 2, 3 and so on in order: UseSkill with full params fills keys 2
			// to 7.
			for (int i = 0; i < args.Length; i++)
				command[(byte)(i + 2)] = args[i];
			NetworkManager.instance.SendPlayerCommands(command);
		}

		private object[] ParamsToArgs(int skillIndex, SkillParams param)
		{
			// Without params only the index goes out, so the command has keys 0 to 2 only.
			if (param == null)
				return new object[] { skillIndex };
			// With params the six values are always in this order, and -1 stands for no target
			// entity.
			return new object[]
			{
				skillIndex,
				param.targetEntity != null ? param.targetEntity.Id : -1,
				param.targetPosition,
				param.startPosition,
				param.endPosition,
				param.points
			};
		}

		protected override void MoveJoystick(Vector3 direction)
		{
			Send(CommandAction.MoveJoystick, direction);
		}

		public override void MoveToPositionOnMap(Vector3 position)
		{
			Send(CommandAction.MoveToPositionOnMap, position);
		}

		public override void AttackTarget(IEntityControllable target)
		{
			if (target != null)
				Send(CommandAction.AttackOrFollow, target.Id);
		}

		public override void UseSkill(Skill skill, SkillParams param)
		{
			if (skill == null || Hero == null)
				return;
			// The hero's index for the skill, from Hero.FindSkillId, is sent rather than the skill
			// itself.
			Send(CommandAction.UseSkill, ParamsToArgs(Hero.FindSkillId(skill), param));
		}

		public override void UseItem(Id itemId, int slotId, SkillParams param)
		{
			object[] args = ParamsToArgs(slotId, param);
			// The item id takes key 2 and the slot and aiming values move up one key: slot at 3,
			// target id at 4.
			object[] withId = new object[args.Length + 1];
			// A null item id goes out as an empty string, so the key is still filled.
			withId[0] = itemId != null ? itemId.Value : string.Empty;
			args.CopyTo(withId, 1);
			Send(CommandAction.UseItem, withId);
		}

		public override void BuyItem(Assets._Shop.IShop shop, Id itemId)
		{
			// Both are needed; the shop id goes at key 2 and the item id at key 3.
			if (shop != null && itemId != null)
				Send(CommandAction.BuyItem, shop.Id.Value, itemId.Value);
		}

		public override void IncreaseSkillLvl(int skillIndex)
		{
			Send(CommandAction.IncreaseSkillLvl, skillIndex);
		}

		public override void Teleport()
		{
			Send(CommandAction.Teleport);
		}

		public override void PickUpDrop(Drop drop)
		{
			// The drop is picked up on the local hero and is not sent over the network.
			if (drop != null && Hero != null)
				Hero.PickUpDrop(drop);
		}
	}
}
