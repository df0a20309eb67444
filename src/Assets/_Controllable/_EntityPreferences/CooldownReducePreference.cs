/*
 * Cooldown reduction preference capped at 0.5, e.g. 0.3 base plus 0.4 boost yields 0.5; it has no
 * lower bound.
 */
using UnityEngine;

namespace Assets._Controllable._EntityPreferences
{
    public class CooldownReducePreference : SimplePreference
    {
        public CooldownReducePreference(float baseValue) : base(baseValue) { }

        public override float FullValue
        {
            get
            {
                BoostCheck();
                return Mathf.Min(baseValue + boostValue, 0.5f);
            }
        }
    }
}
