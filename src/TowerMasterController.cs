/*
 * Controls a tower entity, using a network sender wrapper in multiplayer or the local Tower
 * component otherwise, and exposes it as both entity and attacker. Each update lifts its
 * experience while its level is below the level the minion manager requests. Help calls make it
 * target a hero that hit an allied hero.
 */
using UnityEngine;

using Assets._AI.Controller.BasicEntity;
using Assets._Controllable.Tower;
using Assets._Controllable.BasicEntity;

using Assets._Network.Sender.Tower;


public class TowerMasterController: AttackerMasterController {
	public TowerMasterController() { }


	public override IEntityControllable Entity {
		get { return Tower; }
	}
	protected override IAttackerControllable Attacker {
		get { return Tower; }
	}
	protected ITowerControllable Tower { get; set; }


	public override void Initialize() {
		// Tower is assigned before base.Initialize runs, so the overridden Entity and Attacker
		// already return it by then.
		Tower = Singleton<NetworkManager>.instance.isMultiplayer?
			new TowerSender(GetEntityComponent<Tower>()) :
			(ITowerControllable)GetEntityComponent<Tower>();

		base.Initialize();
	}


	protected override void Update() {
		base.Update();

		if(Tower.Lvl < Singleton<MinionManager>.instance.RequestedMinionLvl) {
			// This runs on every frame while Lvl stays below the requested level.
			Tower.Exp = Tower.NextLevelExp + 1;
		}
	}


	public override void AnswerHelpCall(IEntityControllable attacked) {
		IEntityControllable attacker = attacked.LastHitter;

		if(Attacker.AttackTarget != null && Attacker.AttackTarget.EntityType == EType.Hero) {
			return; // already attacking or protecting hero
		}

		// Only a hero hit by a hero causes retargeting, and only if the tower may target that
		// attacker.
		if(attacked.EntityType == EType.Hero && attacker.EntityType == EType.Hero && Attacker.CanTargetEnemy(attacker)) {
			Attacker.AttackTarget = attacker;
		}
	}
}
