/*
 * Preference with a per-instance floor: base plus boosts is raised to downLimit when below it, and
 * downLimit stays 0 until assigned.
 */
using UnityEngine;
namespace Assets._Controllable._EntityPreferences
{
    public class DownLimitPreference : SimplePreference
    {
        public float downLimit;
        public DownLimitPreference(float baseValue) : base(baseValue) { }

        public override float FullValue
        {
            get
            {
                BoostCheck();
                return Mathf.Max(baseValue + boostValue, downLimit);
            }
        }
    }
}
