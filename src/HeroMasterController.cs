using System.Linq;
using Assets._AI.Controller.BasicEntity;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using Assets._Manager;
using UnityEngine;

/// <summary>
/// Master rules of a hero: mana regeneration, the teleport home, the respawn after the respawn
/// interval and, for bots, the AI.
/// </summary>
public class HeroMasterController : MoverMasterController
{
	/// <summary>
	/// Sets how long the hero stays dead before it comes back.
	/// </summary>
	public class RespawnTimer
	{
		private readonly HeroMasterController owner;

		public RespawnTimer(HeroMasterController owner)
		{
			this.owner = owner;
		}

		public void SetInterval(float seconds)
		{
			if (owner.Hero != null)
				owner.Hero.RespawnInterval = seconds;
		}

		public bool IsElapsed
		{
			get { return owner.Hero != null && owner.Hero.TimeLeftToRespawn <= 0; }
		}
	}

	public HeroAI heroAI;

	private RespawnTimer respawnTime;

	public IHeroControllable Hero { get; protected set; }

	public override IEntityControllable Entity
	{
		get { return Hero; }
	}

	protected override IAttackerControllable Attacker
	{
		get { return Hero; }
	}

	protected override IMoverControllable Mover
	{
		get { return Hero; }
	}

	public override bool IsLocalInput
	{
		get { return Hero != null && Hero.IsControlledByLocalInput; }
	}

	public RespawnTimer RespawnTime
	{
		get { return respawnTime ?? (respawnTime = new RespawnTimer(this)); }
	}

	public override void Initialize()
	{
		if (isInitialized)
			return;

		Hero hero = GetEntityComponent<Hero>();
		Hero = Singleton<NetworkManager>.instance.isMultiplayer ?
			new HeroSender(hero) :
			(IHeroControllable)hero;
		Hero.RespawnInterval = RespawnSettings.currentInstance.startRespawnInterval;

		if (heroAI == null)
			heroAI = GetEntityComponent<HeroAI>() ?? hero.gameObject.AddComponent<HeroAI>();
		heroAI.Initialize(this);
		onHandleKill += CountScore;

		base.Initialize();
	}

	/// <summary>
	/// A hero's kill or assist of an enemy hero counts in its score.
	/// </summary>
	private void CountScore(IEntityControllable victim, KillState killState)
	{
		if (victim.EntityType != EType.Hero)
			return;
		if (killState == KillState.Killer)
			Hero.Score.Kills++;
		else if (killState == KillState.Assist)
			Hero.Score.Assists++;
		else
			return;
		EntityManager.instance.FireScoreChange(Hero);
	}

	protected override void HandleDeath(IAttackerControllable attacker)
	{
		Hero.Score.Deaths++;
		base.HandleDeath(attacker);
		EntityManager.instance.FireScoreChange(Hero);
	}

	public void RunAI()
	{
		if (heroAI != null)
			heroAI.RunAI();
	}

	protected override void Update()
	{
		if (!isInitialized || Hero == null || !Hero.Inited)
			return;

		if (Hero.State == EntityState.Dead)
		{
			if (RespawnTime.IsElapsed)
				Respawn(Hero.SpawnPoint);
			return;
		}

		base.Update();
		UpdateManaRegen();
		UpdateTeleport();
	}

	/// <summary>
	/// Rage is not regenerated; it only comes from fighting.
	/// </summary>
	private void UpdateManaRegen()
	{
		if (Hero.SkillEnergyType == EnergyType.Rage || Hero.LostMana <= 0 || Hero.ManaRegen == 0)
			return;
		Hero.LostMana = Mathf.Clamp(Hero.LostMana - Hero.ManaRegen * Time.deltaTime, 0, Hero.MaxMana);
	}

	protected override bool CanAutoTarget()
	{
		// A hero moved by its player keeps walking and does not pick fights on the way.
		return Hero.State == EntityState.Idle || Hero.State == EntityState.Attack;
	}

	protected override bool CanMove
	{
		get { return base.CanMove && Hero.State != EntityState.Teleport; }
	}

	/// <summary>
	/// Starts the teleport home; it ends after the cast time unless something cancels it.
	/// </summary>
	public void Teleport(float castTime)
	{
		if (!Hero.CanTeleport || Hero.IsSilenced || Hero.IsStunned)
			return;
		Hero.AttackTarget = null;
		Hero.MoveTargetPosition = Hero.Position;
		Hero.StartTeleport(Hero.SpawnPoint, castTime);
		Hero.State = EntityState.Teleport;
	}

	public void CancelTeleport()
	{
		if (Hero.State == EntityState.Teleport)
			Hero.State = EntityState.Idle;
		((Hero)Hero.LocalEntity).CancelTeleport();
	}

	private void UpdateTeleport()
	{
		if (Hero.State != EntityState.Teleport)
			return;

		if (Hero.IsStunned || Hero.IsSilenced)
		{
			CancelTeleport();
			return;
		}

		if (Hero.TeleportTimeLeft <= 0)
		{
			Vector3 home = Hero.SpawnPoint;
			Hero.FixedPosition = home;
			((Hero)Hero.LocalEntity).CancelTeleport();
			Hero.State = EntityState.Idle;
		}
	}

	public override void HandleHit(float dmg, IAttackerControllable attacker, Skill skill, bool forceDmg = false)
	{
		if (Hero.IsInOwnerMode && !forceDmg)
			return;

		base.HandleHit(dmg, attacker, skill, forceDmg);

		if (Hero.IsAlive && Hero.State == EntityState.Teleport && dmg > 0)
			CancelTeleport();
	}

	public override void HandleEntityBoost(EntityBoost boost)
	{
		base.HandleEntityBoost(boost);

		if (boost != null && Hero.State == EntityState.Teleport && (boost.type == BoostType.Stunned || boost.type == BoostType.Silenced))
			CancelTeleport();
	}

	public override void Respawn(Vector3 pos)
	{
		base.Respawn(pos);
		if (heroAI != null && heroAI.AIReactor != null && heroAI.AIReactor.enabled)
			heroAI.RunAI();
	}
}
