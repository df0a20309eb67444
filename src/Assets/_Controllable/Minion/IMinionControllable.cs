/*
 * A moving unit assigned to a lane, with a settable current waypoint.
 */
using Assets._Controllable.BasicEntity;
using Assets._Maps;
using UnityEngine;

namespace Assets._Controllable.Minion
{
	public interface IMinionControllable : IMoverControllable
	{
		Lane MinionLane { get; set; }
		Vector3 CurrentWaypoint { get; set; }
	}
}
