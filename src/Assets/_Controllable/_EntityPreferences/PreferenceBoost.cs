/*
 * A serializable set of flat stat deltas, one float per stat, with helpers to zero them, copy
 * them, subtract one set from another and convert them into a Statistics collection. Every field
 * defaults to 0, so a new instance describes no change until fields are set.
 */
using System;
using Assets._Common;

namespace Assets._Controllable._EntityPreferences
{
    [Serializable]
    public class PreferenceBoost
    {
        public float armor;
        public float magicResistance;

        public float lifeRegen;
        public float manaRegen;

        public float maxLife;
        public float attack;

        public float abilityPower;
        public float maxMana;

        public float moveSpeed;
        public float attackSpeed;

        public float visibilityRange;
        public float attackRange;

        public float vampirism;
        public float chanceToBeSeen;
        public float cooldownReduction;

        public float distortion;
        public float expertise;

        /// <summary>
        /// Makes one AddStat call per field, zeros included, 17 in all; several fields map to
        /// differently named types, e.g. lifeRegen to HealthRegen, attack to Damage and
        /// magicResistance to MagicResist.
        /// </summary>
        public Statistics ToStatistics()
        {
            Statistics stats = new Statistics();

            stats.AddStat(new Statistic(StatisticType.Armor, armor), false);
            stats.AddStat(new Statistic(StatisticType.MagicResist, magicResistance), false);

            stats.AddStat(new Statistic(StatisticType.HealthRegen, lifeRegen), false);
            stats.AddStat(new Statistic(StatisticType.ManaRegen, manaRegen), false);

            // maxLife and maxMana become the Health and Mana stats, while regeneration comes from
            // lifeRegen and manaRegen.
            stats.AddStat(new Statistic(StatisticType.Health, maxLife), false);
            stats.AddStat(new Statistic(StatisticType.Damage, attack), false);

            stats.AddStat(new Statistic(StatisticType.AbilityPower, abilityPower), false);
            stats.AddStat(new Statistic(StatisticType.Mana, maxMana), false);

            stats.AddStat(new Statistic(StatisticType.MovementSpeed, moveSpeed), false);
            stats.AddStat(new Statistic(StatisticType.AttackSpeed, attackSpeed), false);

            stats.AddStat(new Statistic(StatisticType.VisibilityRange, visibilityRange), false);
            stats.AddStat(new Statistic(StatisticType.AttackRange, attackRange), false);

            stats.AddStat(new Statistic(StatisticType.Vampirism, vampirism), false);
            stats.AddStat(new Statistic(StatisticType.ChanceToBeSeen, chanceToBeSeen), false);
            stats.AddStat(new Statistic(StatisticType.CooldownReduction, cooldownReduction), false);

            stats.AddStat(new Statistic(StatisticType.Distortion, distortion), false);
            stats.AddStat(new Statistic(StatisticType.Expertise, expertise), false);

            return stats;
        }

        /// <summary>
        /// Zeros every field in place, returning the instance to its no-change default.
        /// </summary>
        public void Reset()
        {
            armor = 0f;
            magicResistance = 0f;

            lifeRegen = 0f;
            manaRegen = 0f;
            
            maxLife = 0f;
            attack = 0f;

            abilityPower = 0f;
            maxMana = 0f;

            moveSpeed = 0f;
            attackSpeed = 0f;

            visibilityRange = 0f;
            attackRange = 0f;

            vampirism = 0f;
            chanceToBeSeen = 0f;
            cooldownReduction = 0f;

            distortion = 0f;
            expertise = 0f;
        }

        /// <summary>
        /// A memberwise copy is fully independent here because every field is a float.
        /// </summary>
        public PreferenceBoost Clone()
        {
            return (PreferenceBoost)this.MemberwiseClone();
        }

        /// <summary>
        /// Builds a new instance field by field and leaves both operands unchanged; e.g. armor 10
        /// minus armor 4 gives 6, and results may be negative. A null operand throws.
        /// </summary>
        public static PreferenceBoost operator- (PreferenceBoost one, PreferenceBoost subtrahend)
        {
            return new PreferenceBoost()
            {
                armor = one.armor - subtrahend.armor,
                magicResistance = one.magicResistance - subtrahend.magicResistance,

                lifeRegen = one.lifeRegen - subtrahend.lifeRegen,
                manaRegen = one.manaRegen - subtrahend.manaRegen,

                maxLife = one.maxLife - subtrahend.maxLife,
                attack = one.attack - subtrahend.attack,

                abilityPower = one.abilityPower - subtrahend.abilityPower,
                maxMana = one.maxMana - subtrahend.maxMana,

                moveSpeed = one.moveSpeed - subtrahend.moveSpeed,
                attackSpeed = one.attackSpeed - subtrahend.attackSpeed,

                visibilityRange = one.visibilityRange - subtrahend.visibilityRange,
                attackRange = one.attackRange - subtrahend.attackRange,

                vampirism = one.vampirism - subtrahend.vampirism,
                chanceToBeSeen = one.chanceToBeSeen - subtrahend.chanceToBeSeen,
                cooldownReduction = one.cooldownReduction - subtrahend.cooldownReduction,

                distortion = one.distortion - subtrahend.distortion,
                expertise = one.expertise - subtrahend.expertise
            };
        }
    }
}
