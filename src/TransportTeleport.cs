using Assets._Client;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Moves the team's living units standing within range of it to the target point, checked every
/// checkInterval seconds. Only the game master moves units.
/// </summary>
public class TransportTeleport : MonoBehaviour
{
	public Team team;
	public float range = 3f;
	public float checkInterval = 1f;

	protected Vector3 target;

	private float nextCheckTime;

	protected virtual void Start()
	{
		target = transform.position;
		nextCheckTime = Time.time + checkInterval;
	}

	protected virtual void Update()
	{
		if (Time.time < nextCheckTime)
			return;
		nextCheckTime = Time.time + checkInterval;
		TryTeleportUnits();
	}

	protected virtual void TryTeleportUnits()
	{
		if (!NetworkManager.IsGameMaster || EntityManager.instance == null)
			return;

		Vector3 position = transform.position;
		float sqrRange = range * range;
		foreach (Entity entity in EntityManager.instance.GetEntitiesOfTeam(team))
		{
			if (entity == null || !entity.IsMover || !entity.IsAlive)
				continue;
			Vector3 offset = entity.Position - position;
			offset.y = 0;
			if (offset.sqrMagnitude <= sqrRange)
				entity.Position = target;
		}
	}
}
