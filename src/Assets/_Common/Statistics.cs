/*
 * Keeps a list of stat bonuses and combines such sets. AddStat looks up the entry of the same
 * StatisticType and either adds to it or replaces it, so one entry per type holds as long as the
 * list is not filled through Stats directly. SumStats and SubstractStats build a new set instead
 * of changing either input. ToPreferenceBoost reads every type back through GetStatistic, so a
 * missing type counts as zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Controllable._EntityPreferences;

namespace Assets._Common
{
    /// <summary>
    /// A set of stat bonuses with at most one entry per stat type.
    /// </summary>
    [Serializable]
    public class Statistics
    {
        private List<Statistic> stats = new List<Statistic>();

        public List<Statistic> Stats
        {
            get { return stats; }
            // Assigning null leaves an empty list rather than a null one, so Find and AddStat
            // always have a list to walk.
            set { stats = value ?? new List<Statistic>(); }
        }

        /// <summary>
        /// Adds a zero entry for every stat type that has none yet.
        /// </summary>
        public Statistics Initialize()
        {
            // Walks every StatisticType value. Types already present keep their values, so calling
            // this twice adds nothing.
            foreach (StatisticType type in Enum.GetValues(typeof(StatisticType)))
            {
                if (Find(type) == null)
                    stats.Add(new Statistic(type, 0f, false));
            }
            return this;
        }

        /// <summary>
        /// A null stat is ignored. With sum set, a stat of a type already present is added to it;
        /// otherwise it replaces the entry.
        /// </summary>
        public void AddStat(Statistic stat, bool sum = false)
        {
            if (stat == null)
                return;
            Statistic existing = Find(stat.Type);
            if (existing == null)
            {
                // Stores a copy built from the fields, not the caller's object.
                stats.Add(new Statistic(stat.Type, stat.Value, stat.Unique, stat.GivesPercent));
                return;
            }
            int index = stats.IndexOf(existing);
            // The entry is replaced at its own index, so the list order stays as it was. With sum
            // set, existing + stat gives the new entry; without it, a copy of stat replaces the
            // old entry.
            stats[index] = sum ? existing + stat : new Statistic(stat.Type, stat.Value, stat.Unique, stat.GivesPercent);
        }

        /// <summary>
        /// Never null: a missing type reads as a zero flat stat.
        /// </summary>
        public Statistic GetStatistic(StatisticType type)
        {
            // The zero entry is created fresh and never added, so reading a missing type leaves
            // the set unchanged.
            return Find(type) ?? new Statistic(type, 0f, false);
        }

        private Statistic Find(StatisticType type)
        {
            for (int i = 0; i < stats.Count; i++)
            {
                // Null entries are skipped, because a list holding them can be assigned through
                // Stats.
                if (!ReferenceEquals(stats[i], null) && stats[i].Type == type)
                    return stats[i];
            }
            return null;
        }

        public static Statistics SumStats(Statistics first, Statistics second, bool sumSameTypes)
        {
            // Entries of first are added with sum set, so two entries of one type in first merge
            // into one.
            Statistics result = new Statistics();
            if (first != null)
                foreach (Statistic stat in first.stats)
                    result.AddStat(stat, true);
            if (second != null)
                foreach (Statistic stat in second.stats)
                    result.AddStat(stat, sumSameTypes);
            return result;
        }

        public static Statistics SubstractStats(Statistics first, Statistics second, bool substractSameTypes)
        {
            Statistics result = new Statistics();
            if (first != null)
                foreach (Statistic stat in first.stats)
                    result.AddStat(stat, true);
            if (second != null)
                foreach (Statistic stat in second.stats)
                    result.AddStat(new Statistic(stat.Type, -stat.Value, stat.Unique, stat.GivesPercent), substractSameTypes);
            return result;
        }

        /// <summary>
        /// The inverse of PreferenceBoost.ToStatistics.
        /// </summary>
        public PreferenceBoost ToPreferenceBoost()
        {
            // Only each stat's Value is carried over, so the Unique and GivesPercent flags are not
            // kept in the boost.
            PreferenceBoost boost = new PreferenceBoost();
            boost.armor = GetStatistic(StatisticType.Armor).Value;
            boost.magicResistance = GetStatistic(StatisticType.MagicResist).Value;
            boost.lifeRegen = GetStatistic(StatisticType.HealthRegen).Value;
            boost.manaRegen = GetStatistic(StatisticType.ManaRegen).Value;
            boost.maxLife = GetStatistic(StatisticType.Health).Value;
            boost.attack = GetStatistic(StatisticType.Damage).Value;
            boost.abilityPower = GetStatistic(StatisticType.AbilityPower).Value;
            boost.maxMana = GetStatistic(StatisticType.Mana).Value;
            boost.moveSpeed = GetStatistic(StatisticType.MovementSpeed).Value;
            boost.attackSpeed = GetStatistic(StatisticType.AttackSpeed).Value;
            boost.visibilityRange = GetStatistic(StatisticType.VisibilityRange).Value;
            boost.attackRange = GetStatistic(StatisticType.AttackRange).Value;
            boost.vampirism = GetStatistic(StatisticType.Vampirism).Value;
            boost.chanceToBeSeen = GetStatistic(StatisticType.ChanceToBeSeen).Value;
            boost.cooldownReduction = GetStatistic(StatisticType.CooldownReduction).Value;
            boost.distortion = GetStatistic(StatisticType.Distortion).Value;
            boost.expertise = GetStatistic(StatisticType.Expertise).Value;
            return boost;
        }
    }
}
