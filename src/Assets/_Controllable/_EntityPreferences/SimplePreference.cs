/*
 * Holds a numeric stat as a base value plus a sum of timed boosts, where each boost counts as val
 * times stackCount. Boosts live in a list kept sorted by DeactivationTime, so BoostCheck, which
 * every FullValue read runs, only has to drop expired boosts from the front. AddBoost, RemoveBoost
 * and expiry each end by adjusting or recomputing boostValue and raising
 * onPreferenceBoostRecalculated, which StatObserver listens to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Controllable._EntityPreferences
{
    public class SimplePreference
    {
        public SimplePreference(float baseValue)
        {
            this.baseValue = baseValue;
            boosts = new List<EntityBoost>();
        }

        /// <summary>
        /// Raised with this preference after boostValue changes through AddBoost, RecalculateBoost
        /// or RaiseBoostRecalculated; ClearBoosts does not raise it.
        /// </summary>
        public event Action<SimplePreference> onPreferenceBoostRecalculated;

        protected float baseValue;
        protected List<EntityBoost> boosts;

        /// <summary>
        /// Cached sum of val times stackCount over boosts; BoostValue returns it without the expiry
        /// check that FullValue runs.
        /// </summary>
        protected float boostValue;

        public virtual float BaseValue
        {
            get { return baseValue; }
            set { baseValue = value; }
        }

        public virtual float FullValue
        {
            get
            {
                // Drops expired boosts first, so the sum never counts one whose DeactivationTime
                // is before Time.time.
                BoostCheck();
                return baseValue + boostValue;
            }
        }

        public List<EntityBoost> Boosts
        {
            get { return boosts; }
        }

        public virtual float BoostValue
        {
            get { return boostValue; }
        }

        public virtual void AddBoost(EntityBoost boost)
        {
            if (boost == null)
            {
                Debug.LogWarning("Added boost is NULL!");
                return;
            }

			// A boost with the same id replaces the old one and inherits its stack count; boosts
			// are matched by id, not by reference.
			var stackCount = 0;

            for (var i = 0; i < boosts.Count; i++)
            {
				if (boosts[i].id == boost.id)
				{
                    stackCount = boosts[i].stackCount;
                    boosts.RemoveAt(i);
                    // Takes the old entry's share out of boostValue before the new stack is added
                    // below; this also raises the event once.
                    RecalculateBoost();
					break;
				}
            }

			boost.Restart();
			// Example: an old stackCount of 2 with maxStackCount 3 gives 3, and a fourth add stays
			// at 3; a new id gets Mathf.Min(1, maxStackCount).
			boost.stackCount = Mathf.Min(stackCount + 1, boost.maxStackCount);

            var index = 0;

            // Finds the first boost expiring at or after this one; a boost with an equal time goes
            // after the existing ones, keeping ascending order.
            for (; index < boosts.Count && boosts[index].DeactivationTime < boost.DeactivationTime; index++)
            {
            }

			boosts.Insert(index, boost);
            // Adds only the new boost's share instead of recalculating everything; with val 5 and
            // stackCount 3 that adds 15.
            boostValue += boost.val*boost.stackCount;

            if (onPreferenceBoostRecalculated != null)
            {
                onPreferenceBoostRecalculated(this);
            }
        }

        public virtual void RemoveBoost(EntityBoost boost)
        {
            if (boost == null)
            {
                Debug.LogWarning("Removed boost is NULL!");
                return;
            }

            // Only the first boost with a matching id is removed; when none matches, no event is
            // raised.
            for (var i = 0; i < boosts.Count; i++)
            {
                if (boosts[i].id == boost.id)
                {
                    boosts.RemoveAt(i);
                    RecalculateBoost();
                    break;
                }
            }
        }

        public virtual void ClearBoosts()
        {
            // Replaces the list rather than clearing it, so a List obtained earlier from Boosts
            // keeps its old entries.
            boosts = new List<EntityBoost>();
            boostValue = 0;
        }

        /// <summary>
        /// Orders boosts by ascending DeactivationTime, the same order that AddBoost's insertion
        /// keeps.
        /// </summary>
        protected static int CompareBoosts(EntityBoost a, EntityBoost b)
        {
			if (b.DeactivationTime == a.DeactivationTime)
				return 0;
			return a.DeactivationTime.CompareTo(b.DeactivationTime);
        }

        protected internal virtual void RecalculateBoost()
        {
            // Rebuilds the sum from scratch, so it stays correct after a removal at any position.
            boostValue = 0;

            foreach (var entityBoost in boosts)
            {
                boostValue += entityBoost.val*entityBoost.stackCount;
            }

            if (onPreferenceBoostRecalculated != null)
            {
                onPreferenceBoostRecalculated(this);
            }
        }

        /// <summary>
        /// Lets a subclass that works out boostValue itself tell the listeners.
        /// </summary>
        protected void RaiseBoostRecalculated()
        {
            if (onPreferenceBoostRecalculated != null)
            {
                onPreferenceBoostRecalculated(this);
            }
        }

        public void BoostCheck()
        {
            // The outer check skips the recalculation and the event when nothing at the front has
            // expired.
            if (boosts.Count > 0 && boosts[0].DeactivationTime < Time.time)
            {
                // Because the list is sorted, the loop can stop at the first boost that is still
                // active.
                while (boosts.Count > 0 && boosts[0].DeactivationTime < Time.time)
                {
                    boosts.RemoveAt(0);
                }

                RecalculateBoost();
            }
        }
    }
}
