/*
 * Life or mana stored as a maximum and an amount lost. Within this class the base value is set
 * only as maximum minus lost, so direct base writes are refused and changes go through LostValue
 * or MaxBaseValue.
 */
using UnityEngine;

namespace Assets._Controllable._EntityPreferences
{
    public class LifeManaPreference : SimplePreference
    {
        private float maxBaseVal;

        private float lostValue;

        public LifeManaPreference(float maxBaseValue) : base(maxBaseValue)
        {
            maxBaseVal = maxBaseValue;
            lostValue = 0f;
            baseValue = maxBaseVal;
        }

        public override float FullValue
        {
            get
            {
                BoostCheck();
                return Mathf.Clamp(baseValue + boostValue, 0f, maxBaseVal + boostValue);
            }
        }

        public float MaxBaseValue
        {
            get
            {
                return maxBaseVal;
            }
            set
            {
                // Keeps the amount lost, e.g. 200 lost with the maximum raised from 500 to 600
                // leaves base 400.
                maxBaseVal = value;
                baseValue = maxBaseVal - lostValue;
            }
        }

        public float MaxFullValue
        {
            get
            {
                BoostCheck();
                return maxBaseVal + boostValue;
            }
        }

        public override float BaseValue
        {
            get
            {
                return baseValue;
            }

            set
            {
                Debug.LogWarning("Unable to SET BASE value for LifeManaPreference, please use Set LoastValue");
            }
        }

        public float LostValue
        {
            get
            {
                return lostValue;
            }

            set
            {
                lostValue = value;

                // Loss is capped at the boosted maximum: with max 500 and boost 100, setting 700
                // stores 600, leaving base -100 and full value 0.
                if (lostValue > MaxFullValue)
                    lostValue = MaxFullValue;

                baseValue = maxBaseVal - lostValue;
            }
        }
    }
}
