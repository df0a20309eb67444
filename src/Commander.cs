/*
 * A commander is a mover that records its scene position at Initialize and walks back to it in
 * PostInitialize, so Initialize must run first. It can be targeted only once the invictible flag
 * is off and, if it has a previous-tower chain, at least one of those towers is down. It also
 * applies a team-named skin and points the camera at itself while dead.
 */
using UnityEngine;
using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Manager;
using Assets._Others.Interfaces;

public class Commander : Mover, ICommanderControllable, ITowerChainable, ITestable, ISkinLoadable
{
	public Entity[] previousTower;

	public Entity[] PreviousTower
	{
		get
		{
			return previousTower;
		}
	}

	public bool invictible = false;

	public CommanderTeamData TeamData { get; set; }

	public override void Awake()
	{
		base.Awake();
		EntityType = EType.Commander;
	}

	public override void Initialize(Assets._Controller.IEntityController controller, EntityInitValues initValues, Assets._Client.Team team, int entityId)
	{
		base.Initialize(controller, initValues, team, entityId);
		SkinManager.SetSkin(this, SkinName);
		// previousTower is replaced with the result of RemoveNulls before IsTargetable reads it.
		previousTower = previousTower.RemoveNulls();

		startPosition = trans.position;
	}

	public override void PostInitialize()
	{
		base.PostInitialize();
		MoveTargetPosition = StartPosition;
	}

	public override void UpdateEntity(bool updateState)
	{
		base.UpdateEntity(updateState);
		// While dead, the camera is re-aimed at the commander on every update.
		if (!IsAlive)
			Singleton<CameraController>.instance.LookAtPoint(Position); 
	}

	public override float ReceiveHit(float dmg, IAttackerControllable attacker, Skill skill)
	{
		// Only hits above 1 damage on the local team's own commander record the time; the base
		// still handles every hit.
		if (dmg > 1 && Singleton<PlayerManager>.instance.LocalHeroTeam == EntityTeam)
		{
			lastCommanderHit = Time.time;
		}
		return base.ReceiveHit(dmg, attacker, skill);
	}

	public override bool IsTargetable
	{
		get
		{
			// With two previous towers and one of them dead, Any is true, so the commander is
			// targetable if the other checks pass. With no towers only the base and invictible
			// checks count.
			return base.IsTargetable && (previousTower.Length == 0 || previousTower.Any((Entity tower) => { return !tower.IsAlive; })) && !invictible;
		}
		set
		{
			base.IsTargetable = value;
		}
	}

	public void TestMe()
	{
		// Logs one error for each null entry in the tower chain.
		foreach (var v in previousTower)
			if (v == null)
				Debug.LogError("Null tower in commander.previousTower ", gameObject);
	}
	
	Vector3 startPosition;
	float lastCommanderHit;

	public Vector3 StartPosition
	{
		get { return startPosition; }
	}

    public string SkinName
    {
        get
        {
            // The team value is appended to the prefix, so each team gets its own skin name.
            return "SkinWitchDoctor" + EntityTeam;
        }
    }
}

public class CommanderTeamData
{
}
