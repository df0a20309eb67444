/*
 * Movement speed preference where boosts do not add up: only the strongest positive and the
 * strongest negative boost, each multiplied by its stack count, are summed into the boost value.
 * E.g. +0.2, +0.5 and -0.3 give 0.5 - 0.3 = 0.2.
 */
using UnityEngine;

namespace Assets._Controllable._EntityPreferences
{
    public class MSpeedPreference : SimplePreference
    {
        protected float positiveValue;
        protected float negativeValue;

        public MSpeedPreference(float baseValue) : base(baseValue) { }

        public override void AddBoost(EntityBoost boost)
        {
            if (boost == null)
            {
                Debug.LogWarning("Added boost is NULL!");
                return;
            }

            // Re-adding a boost with the same id replaces it and adds one stack, capped at
            // maxStackCount, after Restart has reset its timer and count.
            int previousStackCount = 0;
            for (int i = 0; i < boosts.Count; i++)
            {
                if (boosts[i].id == boost.id)
                {
                    previousStackCount = boosts[i].stackCount;
                    boosts.RemoveAt(i);
                    RecalculateBoost();

                    break;
                }
            }

            boost.Restart();
            boost.stackCount = Mathf.Min(previousStackCount + 1, boost.maxStackCount);

            int indexForInsert = 0;
            // Keeps the list ordered by deactivation time, earliest first.
            while (indexForInsert < boosts.Count && boosts[indexForInsert].DeactivationTime < boost.DeactivationTime)
            {
                indexForInsert++;
            }
            boosts.Insert(indexForInsert, boost);

            // Only the new boost is compared against the current extremes; a full rescan happens
            // only in RecalculateBoost.
            float newBoostValue = boost.val * boost.stackCount;
            if (positiveValue < newBoostValue)
            {
                positiveValue = newBoostValue;
            }
            else if (negativeValue > newBoostValue)
            {
                negativeValue = newBoostValue;
            }

            boostValue = positiveValue + negativeValue;
            RaiseBoostRecalculated();
        }

        protected internal override void RecalculateBoost()
        {
            positiveValue = 0f;
            negativeValue = 0f;

            foreach (var boost in boosts)
            {
                float currBoost = boost.val * boost.stackCount;

                if (positiveValue < currBoost)
                {
                    positiveValue = currBoost;
                }
                else if (negativeValue > currBoost)
                {
                    negativeValue = currBoost;
                }
            }

            boostValue = positiveValue + negativeValue;
            RaiseBoostRecalculated();
        }

        public override void ClearBoosts()
        {
            base.ClearBoosts();

            // The extremes are reset as well, otherwise later incremental adds would compare
            // against old values.
            positiveValue = 0f;
            negativeValue = 0f;
        }
    }
}
