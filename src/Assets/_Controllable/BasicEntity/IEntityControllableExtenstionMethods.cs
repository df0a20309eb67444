/*
 * Reports whether a mover stands on its move target. It compares the horizontal squared distance
 * against a fixed squared threshold, and exact equality counts as reached.
 */
using UnityEngine;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace  Assets._Controllable.BasicEntity
{
	public static class IEntityControllableExtenstionMethods
	{
		public static bool HasReachedMoveTarget(this IMoverControllable mover)
		{
			return mover.Calc2DSqrDist(mover.MoveTargetPosition) <= 0.09985601f;
		}
	}
}
