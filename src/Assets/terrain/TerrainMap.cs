using System;
using UnityEngine;

namespace Assets.terrain
{
	/// <summary>
	/// The walkable map: tells its listeners where a tap on the ground landed.
	/// </summary>
	public class TerrainMap : MonoBehaviour
	{
		public static event Action<Vector3> onTerrainClick;

		/// <summary>
		/// Raised by the input for a tap that hit the ground rather than an entity.
		/// </summary>
		public static void RaiseTerrainClick(Vector3 position)
		{
			if (onTerrainClick != null)
				onTerrainClick(position);
		}
	}
}
