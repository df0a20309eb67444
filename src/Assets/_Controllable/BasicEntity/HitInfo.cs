/*
 * HitInfo records who landed a hit, when, and for how much damage. DamageRedirectInfo holds a
 * redirect target with its mana cost and damage factor.
 */
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
	public class HitInfo
	{
		public IEntityControllable hitter;
		public int time;
		public float dmg;

		public HitInfo()
		{

		}

	}

	public class DamageRedirectInfo
	{
		public IEntityControllable target;
		public float manaCost;
		public float dmgFactor;

		public DamageRedirectInfo()
		{

		}
	}
}
