using UnityEngine;

namespace Assets._Pathfinding
{
	/// <summary>
	/// The points a lane's units walk through, in order.
	/// </summary>
	public class Waypoints : MonoBehaviour
	{
		public Transform[] points = new Transform[0];
	}
}
