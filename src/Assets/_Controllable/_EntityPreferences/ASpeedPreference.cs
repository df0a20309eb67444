/*
 * Attack speed preference whose full value is base plus boosts, never below 0.4; e.g. 1.0 with a
 * -0.8 boost gives 0.4.
 */
using UnityEngine;
using Assets._Controllable._EntityPreferences;

namespace Assets._Controllable._EntityPreferences
{
    public class ASpeedPreference : SimplePreference
    {
        public ASpeedPreference(float baseValue) : base(baseValue) { }

        public override float FullValue
        {
            get
            {
                BoostCheck();
                return Mathf.Max(baseValue + boostValue, 0.4f);
            }
        }
    }
}
