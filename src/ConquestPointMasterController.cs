using Assets._Client;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Master rules of a conquest point. While it is unlocked, the living heroes of one team alone in
/// its range capture it: its progress grows by a CaptureWaitTime-th every second, and when full
/// the point is theirs, locked for LockTime seconds, and its capture skill is cast. Heroes of two
/// teams in range hold the progress; with nobody in range it falls back as fast as it grew. Once
/// its lock ends, a point set to CaptureNeuralTeamOnUnlock turns neutral again.
/// </summary>
public class ConquestPointMasterController : EntityMasterController
{
	private bool wasLocked = true;

	public override IEntityControllable Entity
	{
		get { return ConquestPoint; }
	}

	protected IConquestPointControllable ConquestPoint { get; set; }

	public override void Initialize()
	{
		ConquestPoint = Singleton<NetworkManager>.instance.isMultiplayer ?
			new ConquestPointSender(GetEntityComponent<ConquestPoint>()) :
			(IConquestPointControllable)GetEntityComponent<ConquestPoint>();

		base.Initialize();
	}

	protected override void Update()
	{
		base.Update();
		if (!isInitialized || GameStateManager.Current.Type != GameStateType.PlayingGame)
			return;

		if (((ConquestPoint)ConquestPoint.LocalEntity).IsLocked)
		{
			wasLocked = true;
			return;
		}
		if (wasLocked)
		{
			wasLocked = false;
			if (ConquestPoint.CaptureNeuralTeamOnUnlock && ConquestPoint.LastCaptureTeam != Team.None)
			{
				ConquestPoint.LastCaptureTeam = Team.None;
				ConquestPoint.CurrentTeamColor = Team.None;
			}
		}

		bool contested;
		Team team = TeamInRange(out contested);
		float step = Time.deltaTime / ConquestPoint.CaptureWaitTime;
		if (contested)
			return;
		if (team == Team.None || team == ConquestPoint.LastCaptureTeam)
		{
			ConquestPoint.CaptureProgress = Mathf.Max(0f, ConquestPoint.CaptureProgress - step);
			if (ConquestPoint.CaptureProgress == 0f)
				ConquestPoint.CapturingTeam = Team.None;
			return;
		}
		if (ConquestPoint.CapturingTeam != team)
		{
			ConquestPoint.CapturingTeam = team;
			ConquestPoint.CaptureProgress = 0f;
		}
		if (ConquestPoint.CaptureProgress + step < 1f)
		{
			ConquestPoint.CaptureProgress += step;
			return;
		}

		ConquestPoint.CaptureProgress = 1f;
		ConquestPoint.CurrentTeamColor = team;
		ConquestPoint.LastCaptureTeam = team;
		ConquestPoint.LastCaptureTime = Assets.game.GameManager.instance.GameCurrentTime;
		ConquestPoint.CaptureProgress = 0f;
		ConquestPoint.CapturingTeam = Team.None;
		if (ConquestPoint.SkillOnCapture != null)
			ConquestPoint.SkillOnCapture.Activate();
	}

	/// <summary>
	/// The team of the living heroes in range; None when there is none, and contested when more
	/// than one team stands there.
	/// </summary>
	private Team TeamInRange(out bool contested)
	{
		contested = false;
		Team team = Team.None;
		foreach (Entity hero in EntityManager.instance.GetEntitiesOfType(EType.Hero))
		{
			if (!hero.IsAlive || !ConquestPoint.HasInRange(hero, ConquestPoint.AttackRange))
				continue;
			if (team != Team.None && team != hero.EntityTeam)
				contested = true;
			team = hero.EntityTeam;
		}
		return team;
	}
}
