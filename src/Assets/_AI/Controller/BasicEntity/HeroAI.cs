using System.Linq;
using Assets._AI.Actions;
using Assets._Client;
using Assets._Manager;
using React;
using UnityEngine;

namespace Assets._AI.Controller.BasicEntity
{
	/// <summary>
	/// A bot hero's mind on the game master: a React reactor stepping the behaviour tree that
	/// BotManager holds for the game mode (the hero's own one when it has one) over the hero's
	/// actions, one step each tick of its difficulty. The reactor's enabled flag switches it on and
	/// off.
	/// </summary>
	public class HeroAI : MonoBehaviour
	{
		public BotDifficulty Difficulty = new BotDifficulty();

		private Reactor reactor;
		private string characterName;

		public Behaviour AIReactor
		{
			get { return reactor; }
		}

		/// <summary>
		/// A bot takes the difficulty of the level it was given in the room.
		/// </summary>
		public void Initialize(HeroMasterController controller)
		{
			if (reactor == null)
			{
				reactor = gameObject.AddComponent<Reactor>();
				reactor.enabled = false;
			}
			HeroActions actions = GetComponent<HeroActions>() ?? gameObject.AddComponent<HeroActions>();
			actions.Initialize(controller.Hero);

			IPlayer player = PlayerManager.instance.PlayersInRoomOnStart == null ? null
				: PlayerManager.instance.PlayersInRoomOnStart.FirstOrDefault(p => p.HeroID == controller.Hero.Id);
			if (player == null)
				return;
			characterName = player.CharacterName;
			if (player.IsBot)
				Difficulty.DifficultyLevel = BotDifficulty.FromLevel(player.Level);
		}

		public void RunAI()
		{
			CustomReact custom = BotManager.instance.customAI.FirstOrDefault(c => c.characterName == characterName);
			reactor.reactable = custom != null ? custom.react : BotManager.instance.defaultAI;
			reactor.enabled = true;
		}

		public void StopAI()
		{
			if (reactor != null)
				reactor.enabled = false;
		}

		private void Update()
		{
			if (reactor != null)
				reactor.tickDuration = Difficulty.TickDuration;
		}
	}
}
