using System.Linq;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._AI.Controller.BasicEntity
{
	/// <summary>
	/// Drives a bot hero: it fights the nearest enemy it sees and otherwise walks toward the nearest
	/// enemy on the map. The reactor is the component whose enabled flag switches the AI on and off.
	/// </summary>
	public class HeroAI : MonoBehaviour
	{
		public BotDifficulty Difficulty = new BotDifficulty();

		private HeroMasterController controller;
		private HeroAIReactor reactor;

		public Behaviour AIReactor
		{
			get { return reactor; }
		}

		public void Initialize(HeroMasterController controller)
		{
			this.controller = controller;
			if (reactor == null)
			{
				reactor = gameObject.GetComponent<HeroAIReactor>() ?? gameObject.AddComponent<HeroAIReactor>();
				reactor.enabled = false;
			}
			reactor.ai = this;
		}

		public void RunAI()
		{
			if (reactor != null)
				reactor.enabled = true;
		}

		public void StopAI()
		{
			if (reactor != null)
				reactor.enabled = false;
		}

		/// <summary>
		/// One decision of the bot, made every tick of the reactor.
		/// </summary>
		public void Tick()
		{
			if (controller == null || controller.Hero == null || !controller.Hero.Inited)
				return;

			IHeroControllable hero = controller.Hero;
			if (!hero.IsAlive || hero.State == EntityState.Cast || hero.State == EntityState.Teleport)
				return;

			if (hero.AttackTarget != null && hero.AttackTarget.IsAlive && hero.CanTargetEnemy(hero.AttackTarget))
				return;

			IEntityControllable nearest = null;
			float best = float.MaxValue;
			if (EntityManager.instance != null)
			{
				foreach (Entity e in EntityManager.instance.GetAllEntities())
				{
					if (e == null || !e.Inited || !hero.CanTargetEnemy(e))
						continue;
					float d = (e.Position - hero.Position).sqrMagnitude;
					if (d < best)
					{
						best = d;
						nearest = e;
					}
				}
			}

			if (nearest == null)
				return;

			if (hero.HasInVisibilityRange(nearest))
				hero.AttackTarget = nearest;
			else
				hero.MoveTargetPosition = nearest.Position;
		}
	}

	/// <summary>
	/// Ticks the bot's decisions; the tick is shorter for harder bots.
	/// </summary>
	public class HeroAIReactor : MonoBehaviour
	{
		public HeroAI ai;
		private float nextTick;

		private void Update()
		{
			if (ai == null || Time.time < nextTick)
				return;
			nextTick = Time.time + ai.Difficulty.TickDuration;
			ai.Tick();
		}
	}
}
