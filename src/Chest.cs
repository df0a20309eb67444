/*
 * A chest is a hero-only target. Its hits, death and respawn produce HUD messages, and the hero
 * who destroys it is handed a shared "Enemy intel" boost. Initialize creates that boost, and later
 * network data packages update its icon.
 */
using UnityEngine;
using Assets._Common._Containers;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Manager;
using _GUI._Daikon.HUD;

public class Chest : Entity, IEntityControllable, IChestControllable
{
	private EntityBoost careBoost;
	public Chest() : base() { }
	public override void Awake()
	{
		base.Awake();
		EntityType = EType.Chest;
	}

	public override void Initialize(Assets._Controller.IEntityController controller, EntityInitValues initValues, Assets._Client.Team team, int entityId)
	{
		base.Initialize(controller, initValues, team, entityId);
		// One boost instance is kept and reused for every kill, with Owner rewritten each time.
		careBoost = new EntityBoost(1, false, BoostType.None, 100000, null, null, "Enemy intel", -1);
	}

	protected override void OnTakeEntityDataPackage(EntityDataPackage pack)
	{
		base.OnTakeEntityDataPackage(pack);
		// Relies on Initialize having already created careBoost.
		careBoost.boostIcon = pack.icon;
	}

	public override bool IsTargetableBy(IEntityControllable attacker)
	{
		return attacker.EntityType == EType.Hero && base.IsTargetableBy(attacker);
	}

	public override float ReceiveHit(float dmg, IAttackerControllable attacker, Skill skill)
	{
		var result = base.ReceiveHit(dmg, attacker, skill);

		// Warns only when damage actually landed and the attacker is not on the local hero's team.
		if(result > 0 && Singleton<PlayerManager>.instance.LocalHeroTeam != attacker.EntityTeam)
			PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(1.5f, "Your intel is attacked by " + attacker.EntityName);

		return result;
	}

	protected override void OnStateChange(EntityState before, EntityState after)
	{
		base.OnStateChange(before, after);
		// Leaving Dead means the chest respawned. The message shows only once a local hero exists.
		if (before == EntityState.Dead && Singleton<PlayerManager>.instance.LocalHero != null)
			PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(1.5f, "Intel of " + EntityTeam + " is respawned");

		if (after == EntityState.Dead)
		{
			// Kills by anything but a hero end here, with no boost, effect or message.
			var killer = ComputeLastKiller();
            if (killer.EntityType != EType.Hero) return;
			// Owner is set before the controller handles the boost, so the boost belongs to the
			// new killer.
			careBoost.Owner = killer;
            killer.Controller.HandleEntityBoost(careBoost);

            if (Singleton<PlayerManager>.instance.LocalHero != null && Singleton<PlayerManager>.instance.LocalHero.Id == killer.Id)
                PersistentSingleton<GUIManager>.instance.GameLayout.HUDQuickMessage.Show(1.5f, "Got to spawn point and get your reward - you must not die!");
            EffectManager.CreateStack("Enemy intel", killer);
			PersistentSingleton<GUIManager>.instance.GameLayout.HUDGameMessage.AddMessage(killer, GameMessageType.INTEL_STOLEN);
		}
	}


}
