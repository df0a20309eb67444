/*
 * Armor preference whose full value clamps base plus boosts to the range 0 to 1.
 */
using UnityEngine;

namespace Assets._Controllable._EntityPreferences
{
    public class ArmorPreference : SimplePreference
    {
        public ArmorPreference(float baseValue) : base(baseValue) { }

        public override float FullValue
        {
            get
            {
                BoostCheck();
                return Mathf.Clamp(baseValue + boostValue, 0f, 1f);
            }
        }

        /// <summary>
        /// Unclamped sum, e.g. 0.9 base plus 0.3 boost gives 1.2 here but 1 from FullValue.
        /// </summary>
        public float FullValueUnreduced
        {
            get
            {
                BoostCheck();
                return baseValue + boostValue;
            }
        }
    }
}
