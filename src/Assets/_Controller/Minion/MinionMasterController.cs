/*
 * Walks a minion along a list of waypoint positions. Initialize finds the minion component, wraps
 * it in a MinionSender in multiplayer, and aims it at the current waypoint. Each Update first
 * returns a dead, hidden minion to its pool. After that, a living minion with no attack target
 * moves on to the next waypoint once it comes within reach, and is sent back toward the current
 * waypoint whenever it stands idle.
 */
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Pathfinding;
using UnityEngine;

namespace Assets._Controller.Minion
{
	/// <summary>
	/// Walks a lane minion from waypoint to waypoint, fighting the enemies it meets on the way.
	/// </summary>
	public class MinionMasterController : MoverMasterController
	{
		/// <summary>
		/// Compared squared: a minion 0.8 units away has sqrMagnitude 0.64, which is within 1, so
		/// it moves on.
		/// </summary>
		private const float waypointReachDistance = 1f;

		private readonly List<Vector3> waypoints = new List<Vector3>();
		private int waypointIndex;

		private global::Minion minion;

		/// <summary>The minion, through its sender in a multiplayer game.</summary>
		protected Assets._Controllable.Minion.IMinionControllable Minion { get; set; }

		public override IEntityControllable Entity
		{
			get { return Minion; }
		}

		protected override IAttackerControllable Attacker
		{
			get { return Minion; }
		}

		protected override IMoverControllable Mover
		{
			get { return Minion; }
		}

		public override void Initialize()
		{
			minion = GetEntityComponent<global::Minion>();
			// Entity, Attacker and Mover all return this object, so in multiplayer every order
			// goes through the sender.
			Minion = Singleton<NetworkManager>.instance.isMultiplayer ?
				new MinionSender(minion) :
				(Assets._Controllable.Minion.IMinionControllable)minion;
			base.Initialize();
			// Minion must already be set here, because SetNextWaypoint returns early while it is
			// null.
			waypointIndex = 0;
			SetNextWaypoint();
		}

		public void SetWaypoints(Waypoints path)
		{
			waypoints.Clear();
			// Only the index is reset and no target is set; the idle branch in Update later sends
			// the minion to the first point.
			waypointIndex = 0;
			if (path == null || path.points == null)
				return;
			foreach (Transform point in path.points)
			{
				if (point != null)
					waypoints.Add(point.position);
			}
		}

		/// <summary>
		/// A dead minion goes back to its pool once its body has been hidden.
		/// </summary>
		protected override void Update()
		{
			// The minion goes back to the pool once deadHidingEnd seconds have passed since its
			// last state change, and base.Update is skipped.
			if (isInitialized && Minion != null && Minion.State == EntityState.Dead && Time.time - minion.LastStateChangeTime > minion.deadHidingEnd)
			{
				PersistentSingleton<PoolForEnTities>.instance.PutBack(minion);
				return;
			}
			base.Update();
			// Walking pauses while the minion has an attack target and resumes after the target
			// clears.
			if (!isInitialized || Minion == null || !Minion.IsAlive || Minion.AttackTarget != null)
				return;

			if (waypointIndex < waypoints.Count && (Minion.Position - waypoints[waypointIndex]).sqrMagnitude <= waypointReachDistance * waypointReachDistance)
			{
				waypointIndex++;
				SetNextWaypoint();
			}
			else if (Minion.State == EntityState.Idle && waypointIndex < waypoints.Count)
			{
				// An idle minion short of its waypoint, for example after a fight, is sent there
				// again.
				Minion.MoveTargetPosition = waypoints[waypointIndex];
			}
		}

		private void SetNextWaypoint()
		{
			// Past the last waypoint nothing is set, so the minion keeps its last target.
			if (Minion == null || waypointIndex >= waypoints.Count)
				return;
			Minion.CurrentWaypoint = waypoints[waypointIndex];
			Minion.MoveTargetPosition = waypoints[waypointIndex];
		}
	}
}
