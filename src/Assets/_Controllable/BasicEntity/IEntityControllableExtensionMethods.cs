/*
 * Extension methods that test distances between entities using squared lengths, so no square root
 * is taken. Calc2DSqrDist drops the y axis and measures only the horizontal plane.
 */
using UnityEngine;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace Assets._Controllable.BasicEntity
{
	public static class IEntityControllableExtensionMethods
	{
		/// <summary>
		/// Simple 2D distance calculator - does not taking level (height) into account
		/// </summary>
		public static float Calc2DSqrDist(this IEntityControllable e, Vector3 pos)
		{
			return new Vector2(pos.x - e.Position.x, pos.z - e.Position.z).sqrMagnitude;
		}

		public static bool HasInRangeWithoutBellys(this IEntityControllable e, IEntityControllable other, float distance)
		{
			return HasInRangeWithoutBellys(e, other.Position, distance);
		}

		public static bool HasInRangeWithoutBellys(this IEntityControllable e, Vector3 other, float distance)
		{
			// Unlike Calc2DSqrDist, this uses the full 3D offset, height included. The test is
			// strict: a point exactly at the given distance is out of range.
			return (e.Position - other).sqrMagnitude < distance*distance;
		}
	}

}
