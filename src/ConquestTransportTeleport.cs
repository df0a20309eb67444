/*
 * Teleports units to a conquest point that its team last captured. Start gathers all conquest
 * points and sorts them farthest-first from the teleport. Closer mode then keeps only the nearest
 * point and Further mode only the farthest. TryTeleportUnits sets target from the chosen point,
 * defers to the base teleport, and toggles a child effect to show whether the teleport is active.
 */
using UnityEngine;
using System.Linq;

public class ConquestTransportTeleport : TransportTeleport
{
	ConquestPoint[] conquestpoints;
	GameObject effect;

	public TeleportType teleportType;

	protected override void Start()
	{
		base.Start();
		conquestpoints = FindObjectsOfType(typeof(ConquestPoint)) as ConquestPoint[];
		// Comparison returns -1 when o is farther, so index 0 is the farthest point and the last
		// index is the nearest.
		System.Array.Sort(conquestpoints, Comparison);
		// With one or no points the list stays as found and effect stays null, so the active
		// indicator never changes.
		if (conquestpoints.Length <= 1)
		{
			return;
		}
		if (teleportType == TeleportType.Closer)
		{
			conquestpoints[0] = conquestpoints[conquestpoints.Length - 1];
			System.Array.Resize(ref conquestpoints, 1);
		}
		else if (teleportType == TeleportType.Further)
		{
			System.Array.Resize(ref conquestpoints, 1);
		}
		// The first child object, if any, serves as the active-state effect.
		effect = transform.Cast<Transform>().Select(child => child.gameObject).FirstOrDefault();
	}

	int Comparison(UnityEngine.Object o, UnityEngine.Object o1)
	{
		if (Vector3.Distance(((ConquestPoint)o).Position, transform.position) > Vector3.Distance(((ConquestPoint)o1).Position, transform.position))
			return -1;
		return 1;
	}

	protected override void TryTeleportUnits()
	{
		switch (teleportType)
		{
			case TeleportType.Default:
				for (int i = 0; i < conquestpoints.Length; i++)
				{
					// Default mode takes the farthest point held by the team, because of the sort
					// order.
					if (conquestpoints[i].LastCaptureTeam == team)
					{
						ShowThatTeleportIsActive(true);
						target = conquestpoints[i].Position;
						base.TryTeleportUnits();
						return;
					}
				}
				ShowThatTeleportIsActive(false);
				break;
			case TeleportType.Closer:
			case TeleportType.Further:
				if (conquestpoints[0].LastCaptureTeam == team)
				{
					ShowThatTeleportIsActive(true);
					target = conquestpoints[0].Position;
					base.TryTeleportUnits();
					return;
				}
				ShowThatTeleportIsActive(false);
				break;
		}
	}

	void ShowThatTeleportIsActive(bool state)
	{
		if (effect != null)
		{
			if (effect.activeSelf && !state)
			{
				effect.SetActive(false);
			}
			else if (!effect.activeSelf && state && FogOfWar.instance.TeamFlags[(byte)team])
			{
				effect.SetActive(true);
			}
		}
	}
}
