using System.Linq;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Controller.Dispatcher
{
	/// <summary>
	/// What both dispatchers share: the hero they serve, the joystick steering and the choice of
	/// the next target.
	/// </summary>
	public abstract class HeroInputDispatcherBase : MonoBehaviour, IHeroInputDispatcher
	{
		/// <summary>
		/// Seconds the teleport home takes to cast.
		/// </summary>
		public float teleportCastTime = 5f;

		private IHeroControllable hero;
		private Vector3 lastJoyDirection;

		public IHeroControllable Hero
		{
			get { return hero; }
		}

		public SkillParams EmptySkillParams
		{
			get { return new SkillParams(); }
		}

		public virtual void Initialize()
		{
			Hero localHero = GetComponentInParent<Hero>();
			hero = localHero != null && localHero.Controller != null ? (IHeroControllable)localHero.Controller.Entity : localHero;
		}

		/// <summary>
		/// Passes the joystick direction on while the joystick is in use.
		/// </summary>
		public virtual void UpdateDispatcher()
		{
			if (hero == null || !hero.IsAlive || InputManager.Controller == null || InputManager.MovementType != MovementType.Joystick)
				return;

			Vector2 dir = InputManager.Controller.Joystick.Direction;
			Vector3 joy = new Vector3(dir.x, 0, dir.y);
			if (joy != lastJoyDirection)
			{
				lastJoyDirection = joy;
				MoveJoystick(joy);
			}
		}

		protected abstract void MoveJoystick(Vector3 direction);

		public abstract void MoveToPositionOnMap(Vector3 position);
		public abstract void AttackTarget(IEntityControllable target);
		public abstract void UseSkill(Skill skill, SkillParams param);
		public abstract void UseItem(Id itemId, int slotId, SkillParams param);
		public abstract void BuyItem(Assets._Shop.IShop shop, Id itemId);
		public abstract void IncreaseSkillLvl(int skillIndex);
		public abstract void Teleport();
		public abstract void PickUpDrop(Drop drop);

		public void UseSkill(Skill skill, IEntityControllable target)
		{
			UseSkill(skill, new SkillParams(target));
		}

		/// <summary>
		/// The nearest enemy of the type that the hero sees, other than its current target.
		/// </summary>
		public void AttackNextTarget(EType type)
		{
			if (hero == null || !hero.IsAlive || EntityManager.instance == null)
				return;

			IEntityControllable current = hero.AttackTarget;
			Entity next = EntityManager.instance.GetEntitiesOfType(type)
				.Where(e => e.Inited && hero.CanTargetEnemy(e) && hero.HasInVisibilityRange(e) && (current == null || e.Id != current.Id))
				.OrderBy(e => (e.Position - hero.Position).sqrMagnitude)
				.FirstOrDefault();
			if (next != null)
				AttackTarget(next);
		}
	}
}
