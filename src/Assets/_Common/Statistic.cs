/*
 * Holds one numeric stat bonus: a StatisticType, its value, and flags for uniqueness and for being
 * given as a percentage. Instances combine through + and -, which keep the type and OR the Unique
 * flags, and compare through == with a small tolerance. The static and instance display helpers
 * add a bonus to a base value. They then format the sum as a flat number or a percentage,
 * depending on the stat type and the display mode. TypeToString supplies the localized label, with
 * English fallbacks.
 */
using System;
using Assets._Manager;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

namespace Assets._Common
{
    [Serializable]
    public class Statistic
    {
        /// <summary>
        /// Tolerance for Value in operator ==; stats whose values differ by less than 0.01 compare
        /// equal there.
        /// </summary>
        private static readonly double StatisticTolerance = 0.01f;

        /// <summary>
        /// Obsolete. Use second constructor this one is for serializator.
        /// </summary>
        [Obsolete("Use second constructor this one is for serializator.")]
        public Statistic()
        {
        }

        /// <summary>
        /// Preferred constructor; unique and givesPercentage default to false.
        /// </summary>
        public Statistic(StatisticType type, float value, bool unique = false, bool givesPercentage = false)
        {
            Type = type;
            Value = value;
            Unique = unique;
            GivesPercent = givesPercentage;
        }

        public StatisticType Type { get; set; }


        public float Value { get; set; }

        public bool Unique { get; set; }

        public bool GivesPercent { get; set; }

        public string LocalizationKey
        {
            get { return Type.ToString(); }
        }

        [JsonIgnore]
        private bool _triedToLoclize;

        [JsonIgnore]
        private string _localizedName = string.Empty;

        /// <summary>
        /// Looks up the name once and caches it. After that, or after a value is given through the
        /// setter, the cached name is kept even if the language changes.
        /// </summary>
        [JsonIgnore]
        public string LocalizedName
        {
            get
            {
                if (!_triedToLoclize && _localizedName.IsEmptyOrNull())
                {
                    _localizedName = dfLanguageManager.GetValue(LocalizationKey);
                    _triedToLoclize = true;
                }
                
                return _localizedName;
            }
            set
            {
                _localizedName = value;
                _triedToLoclize = true;
            }
        }

        /// <summary>
        /// Copies every property of stat1 onto stat2 and does nothing if either is null; the cached
        /// localized name is not copied.
        /// </summary>
        public static void Copy(Statistic stat1, Statistic stat2)
        {
            if (stat1 == null || stat2 == null)
                return;

            stat2.Type = stat1.Type;
            stat2.Unique = stat1.Unique;
            stat2.Value = stat1.Value;
            stat2.GivesPercent = stat1.GivesPercent;
        }

        /// <summary>
        /// Unlike operator ==, this compares Value exactly and ignores GivesPercent. GetHashCode
        /// uses the same three fields, so hashing stays consistent with it.
        /// </summary>
        protected bool Equals(Statistic other)
        {
            return Type == other.Type && Value.Equals(other.Value) && Unique.Equals(other.Unique);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact same runtime type, so a subclass instance never equals a plain
            // Statistic.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((Statistic) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the three fields that Equals checks with the usual multiply-by-397 and
                // XOR; unchecked lets the multiplication wrap instead of throwing.
                var hashCode = (int) Type;
                hashCode = (hashCode*397) ^ Value.GetHashCode();
                hashCode = (hashCode*397) ^ Unique.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString()
        {
            // Passes the Mana energy type, so the Focus and Stamina labels in TypeToString are
            // never chosen here. For example, Armor with Value 5 and no translation gives "Armor:
            // 5".
            string statString = TypeToString(EnergyType.Mana) + ": " + Value;
            return statString;
        }

        /// <summary>
        /// Builds the label for the stat. Mana and ManaRegen take a Focus or Stamina label when
        /// that energy type is passed. Otherwise, or if that lookup is empty, the stat's own key is
        /// looked up. Only if that is also empty are the English fallbacks or the enum name used.
        /// </summary>
        public string TypeToString(EnergyType energyType = EnergyType.Mana)
        {
            string text = string.Empty;
            if (Type == StatisticType.Mana && energyType != EnergyType.Mana)
            {
                switch (energyType)
                {
                    case EnergyType.Mana:
                        text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.MANA_POINTS);
                        break;
                    case EnergyType.Focus:
                        text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.FOCUS_POINTS);
                        break;
                    case EnergyType.Stamina:
                        text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.STAMINA_POINTS);
                        break;
                }
            }
            else if (Type == StatisticType.ManaRegen && energyType != EnergyType.Mana)
            {
                switch (energyType)
                {
                    case EnergyType.Mana:
                        text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.MANAREGEN_POINTS);
                        break;
                    case EnergyType.Focus:
                        text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.FOCUSREGEN_POINTS);
                        break;
                    case EnergyType.Stamina:
                        text = LanguageManager.GetLocalizedString(Assets._Manager.LocalizationKey.STAMINAREGEN_POINTS);
                        break;
                }
            }

            if (text.IsEmptyOrNull())
				text = LanguageManager.GetLocalizedString (LocalizationKey);
            if (!text.IsEmptyOrNull()) return text;

            switch (Type)
            {

                case StatisticType.AbilityPower:
                    text = "Power";
                    break;
                case StatisticType.MagicResist:
                    text = "Resistance";
                    break;
                case StatisticType.HealthRegen:
                    text = "Health Regen";
                    break;
                case StatisticType.ManaRegen:
                    text = "Mana Regen";
                    break;
                case StatisticType.MovementSpeed:
                    text = "Movement Speed";
                    break;
                case StatisticType.AttackSpeed:
                    text = "Attack Speed";
                    break;
                case StatisticType.AttackRange:
                    text = "Attack Range";
                    break;
                case StatisticType.CooldownReduction:
                    text = "Cooldown Reduction";
                    break;
				case StatisticType.VisibilityRange:
				text = LanguageManager.GetLocalizedString(LocalizationKey);
				break;
				case StatisticType.ChanceToBeSeen:
				text = LanguageManager.GetLocalizedString(LocalizationKey);
				break;
                default:
                    text = Type.ToString();
                    break;
            }


            return text;
        }

        public bool IsNegativeValued
        {
            get
            {
                return Value < 0;
            }
        }


        /// <summary>
        /// Types whose base amount is a fraction, shown as a percentage in Base display.
        /// </summary>
        public static bool IsBasePercentage(StatisticType type)
        {
            switch (type)
            {
                case StatisticType.Armor:
                case StatisticType.MagicResist:
                case StatisticType.Vampirism:
                case StatisticType.CooldownReduction:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Types whose bonuses are shown as percentages in Increase display. Mana and ManaRegen are
        /// here because their bonus multiplies the base; see SumStatsForDisplay.
        /// </summary>
        public static bool IsIncreasePercent(StatisticType type)
        {
            switch (type)
            {
                case StatisticType.AttackSpeed:
                case StatisticType.Armor:
                case StatisticType.MagicResist:
                case StatisticType.Mana:
                case StatisticType.ManaRegen:
                case StatisticType.Vampirism:
                case StatisticType.CooldownReduction:
                    return true;
                default:
                    return false;

            }
        }

        /// <summary>
        /// Formats value plus addValue for a type and display mode; any mode other than Base or
        /// Increase is shown flat. For example, Armor in Base with 0.1 and 0.05 gives "15%".
        /// </summary>
        public static string ValueToString(float value, float addValue, StatisticType type, StatisticDisplayType displayType)
        {
            string valueStr;
            switch (displayType)
            {
                case StatisticDisplayType.Base:
                    if (IsBasePercentage(type))
                        valueStr = ValuteToStringAsPercent(SumStatsForDisplay(type, value, addValue));
                    else
                        valueStr = ValueToStringAsFlat(SumStatsForDisplay(type, value, addValue));
                    break;

                case StatisticDisplayType.Increase:
                    if (IsIncreasePercent(type))
                        valueStr = ValuteToStringAsPercent(SumStatsForDisplay(type, value, addValue));
                    else
                        valueStr = ValueToStringAsFlat(SumStatsForDisplay(type, value, addValue));
                    break;

                default:
                    valueStr = ValueToStringAsFlat(SumStatsForDisplay(type, value, addValue));
                    break;
            }

            return valueStr;
        }

        /// <summary>
        /// Mana and ManaRegen treat addValue as a fractional increase, so base 100 with 0.2 gives
        /// 120, but a zero base returns addValue itself. Every other type simply adds the two.
        /// </summary>
        public static float SumStatsForDisplay(StatisticType type, float baseVale, float addValue = 0)
        {
            float valueTmp = baseVale;
            switch (type)
            {
                case StatisticType.Mana:
                case StatisticType.ManaRegen:
                    return valueTmp == 0 ? addValue : valueTmp*(addValue + 1);
                default:
                    return valueTmp + addValue;
            }
        }

        /// <summary>
        /// Instance form of ValueToString, using this stat's Type and Value.
        /// </summary>
        public string ToString(StatisticDisplayType displayType, float addValue = 0)
        {
            string valueStr;
            switch (displayType)
            {
                case StatisticDisplayType.Base:
                    if (IsBasePercentage(Type))
                        valueStr = ValuteToStringAsPercent(SumStatsForDisplay(addValue));
                    else
                        valueStr = ValueToStringAsFlat(SumStatsForDisplay(addValue));
                    break;

                case StatisticDisplayType.Increase:
                    if (IsIncreasePercent(Type))
                        valueStr = ValuteToStringAsPercent(SumStatsForDisplay(addValue));
                    else
                        valueStr = ValueToStringAsFlat(SumStatsForDisplay(addValue));
                    break;

                default:
                    valueStr = ValueToStringAsFlat(SumStatsForDisplay(addValue));
                    break;
            }

            return valueStr;
        }

        /// <summary>
        /// Like the static overload but without the zero-base case, so a Mana stat with Value 0
        /// always shows 0.
        /// </summary>
        private float SumStatsForDisplay(float val)
        {
            var valueTmp = Value;
            switch (Type)
            {
                case StatisticType.Mana:
                case StatisticType.ManaRegen:
                    return valueTmp*(val + 1);
                default:
                    return valueTmp + val;
            }
        }


        /// <summary>
        /// Rounds to three decimal places, for example 1.23456 gives "1.235".
        /// </summary>
        private static string ValueToStringAsFlat(float value)
        {
            return (Math.Round(value, 3))
                .ToString();
        }

        /// <summary>
        /// Scales a fraction to percent and rounds to two places, for example 0.1234 gives
        /// "12.34%".
        /// </summary>
        private static string ValuteToStringAsPercent(float value)
        {
            return Math.Round(value*100, 2) + "%";
        }

        /// <summary>
        /// Returns null when either side is null or the types differ, so callers must check the
        /// result. The result takes stat1's GivesPercent, unless the flags differ and stat1 is near
        /// zero, in which case stat2's flag wins. For example, a flat 0 plus a percent 0.1 gives a
        /// percent 0.1.
        /// </summary>
        public static Statistic operator +(Statistic stat1, Statistic stat2)
        {
            if (stat1 == null || stat2 == null || stat1.Type != stat2.Type)
                return null;

            var giveAsPercentage = stat1.GivesPercent;

            if (stat1.GivesPercent != stat2.GivesPercent)
            {
                if (Mathf.Abs(stat1.Value) < 0.0001f)
                {
                    giveAsPercentage = stat2.GivesPercent;
                }
            }

            return new Statistic(stat1.Type, stat1.Value + stat2.Value, stat1.Unique || stat2.Unique, giveAsPercentage);
        }

        /// <summary>
        /// Same null, type and flag rules as +, with the values subtracted.
        /// </summary>
        public static Statistic operator -(Statistic stat1, Statistic stat2)
        {
            if (stat1 == null || stat2 == null || stat1.Type != stat2.Type)
                return null;

            var giveAsPercentage = stat1.GivesPercent;

            if (stat1.GivesPercent != stat2.GivesPercent)
            {
                if (Mathf.Abs(stat1.Value) < 0.0001f)
                {
                    giveAsPercentage = stat2.GivesPercent;
                }
            }
            return new Statistic(stat1.Type, stat1.Value - stat2.Value, stat1.Unique || stat2.Unique, giveAsPercentage);
        }

        /// <summary>
        /// The reference checks come first, which lets two nulls compare equal without recursing
        /// into this operator. After that, Unique, GivesPercent and Type must match, and Value must
        /// be within StatisticTolerance.
        /// </summary>
        public static bool operator ==(Statistic stat1, Statistic stat2)
        {
            if (ReferenceEquals(stat1, stat2))
                return true;
            if (ReferenceEquals(stat1, null) || ReferenceEquals(stat2, null))
                return false;
            return stat1.Unique == stat2.Unique && stat1.GivesPercent == stat2.GivesPercent && (Math.Abs(stat1.Value - stat2.Value) < StatisticTolerance && stat1.Type == stat2.Type);
        }

        public static bool operator !=(Statistic stat1, Statistic stat2)
        {
            return !(stat1 == stat2);
        }
    }
}
