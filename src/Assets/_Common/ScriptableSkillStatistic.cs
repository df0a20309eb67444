/*
 * Describes one line of a skill description: a statistic type plus a value string that is either a
 * plain number or, when IsScriptable is set, a formula evaluated by SkillManager.Interpreter.
 * ToString(displayType, ...) builds a markup line from GetIcon, LocalizedName and GetColor, then
 * formats the value. In the Lobby it lists the value for every level from 1 to MaxLevel; elsewhere
 * it evaluates once at the skill's current level. When IsCustomized is set, GetCustomizedValue
 * shifts the value by the player's pick in the customization lists. Percentages are scaled by 100,
 * and Unit is localized each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets._Manager;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

namespace Assets._Common
{
    [Serializable]
    public class ScriptableSkillStatistic
    {
        /// <summary>
        /// Fallback English labels keyed by the enum name. LocalizedName uses them only when the
        /// language manager returns nothing or echoes the key back. Types absent here fall back to
        /// the raw enum name.
        /// </summary>
        [JsonIgnore]
        public static Dictionary<string, string> defaultTranslation = new Dictionary<string, string>
        {
            {SkillDescriptionStatisticType.ConeAngle.ToString(), "Cone Angle"},
            {SkillDescriptionStatisticType.AbsorbInstances.ToString(), "Absorb Instances"},
			{SkillDescriptionStatisticType.MovementSpeedBonus.ToString(), "Movement Speed Bonus"},
			{SkillDescriptionStatisticType.DamagePerSecond.ToString(), "Damage per second"},
			{SkillDescriptionStatisticType.CresentDamage.ToString(), "Cresent Damage"},
			{SkillDescriptionStatisticType.TrailDamage.ToString(), "Trail Damage"},
			{SkillDescriptionStatisticType.TrailUptime.ToString(), "Trail Uptime"},
			{SkillDescriptionStatisticType.ExplosionDamage.ToString(), "Explosion Damage"},
			{SkillDescriptionStatisticType.WallUptime.ToString(), "Wall Uptime"},
			{SkillDescriptionStatisticType.RootDuration.ToString(), "Root Duration"},
			{SkillDescriptionStatisticType.CastTime.ToString(), "Cast Time"},
			{SkillDescriptionStatisticType.BarrageWidth.ToString(), "Barrage Width"},
			{SkillDescriptionStatisticType.SunderArmor.ToString(), "Sunder Armor"},
			{SkillDescriptionStatisticType.BreachUptime.ToString(), "Breach Uptime"},
			{SkillDescriptionStatisticType.SlowUptime.ToString(), "Slow Uptime"},
			{SkillDescriptionStatisticType.SlowPerBreach.ToString(), "Slow per breach"},
			{SkillDescriptionStatisticType.HealPerEnemy.ToString(), "Heal per enemy caught"},
			{SkillDescriptionStatisticType.DamagePerBreach.ToString(), "Damage per Breach"},
			{SkillDescriptionStatisticType.DamageNova.ToString(), "Damage (Nova)"},
			{SkillDescriptionStatisticType.RadiusNova.ToString(), "Radius (Nova)"},
			{SkillDescriptionStatisticType.SlowNova.ToString(), "Slow (Nova)"},
			{SkillDescriptionStatisticType.DamagePillar.ToString(), "Damage (Pillar)"},
			{SkillDescriptionStatisticType.RadiusPillar.ToString(), "Radius (Pillar)"},
			{SkillDescriptionStatisticType.StunPillar.ToString(), "Stun (Pillar)"},
			{SkillDescriptionStatisticType.UptimeChanneling.ToString(), "Uptime (Channeling)"},
			{SkillDescriptionStatisticType.DamageMeteor.ToString(), "Damage (Meteor)"},
			{SkillDescriptionStatisticType.DamageExplosion.ToString(), "Damage (Explosion)"},
			{SkillDescriptionStatisticType.UptimeGargoyle.ToString(), "Uptime (Gargoyle)"},
			{SkillDescriptionStatisticType.DamageWall.ToString(), "Damage (Wall)"},
			{SkillDescriptionStatisticType.DamageSpire.ToString(), "Damage (Spire)"},
			{SkillDescriptionStatisticType.RadiusSpire.ToString(), "Radius (Spire)"},
			{SkillDescriptionStatisticType.DamagePerHalfSecond.ToString(), "Damage per half second"},
			{SkillDescriptionStatisticType.SlashDamage.ToString(), "Slash Damage"},
			{SkillDescriptionStatisticType.FinalSlashDamage.ToString(), "Final Slash Damage"},
			{SkillDescriptionStatisticType.SlashRange.ToString(), "Slash Range"},
			{SkillDescriptionStatisticType.FinalSlashRange.ToString(), "Final Slash Range"},
			{SkillDescriptionStatisticType.LifeTime.ToString(), "Life Time"},
			{SkillDescriptionStatisticType.AttackBonus.ToString(), "Attack Bonus"},
			{SkillDescriptionStatisticType.HealPerSecond.ToString(), "Heal per second"},
			{SkillDescriptionStatisticType.AdditionalDamagePerLevel.ToString(), "Additional Damage per level"},
 			{SkillDescriptionStatisticType.PowerBoost.ToString(), "Power Boost"},
			{ SkillDescriptionStatisticType.DamageBoost.ToString(), "Damage Boost" },
			{ SkillDescriptionStatisticType.ManaRegenPerSecond.ToString(), "Mana Regeneration per second" },
			{ SkillDescriptionStatisticType.DamageDualWield.ToString(), "Damage (Dual Wield)" }
        };

        /// <summary>
        /// Parameterless constructor for serializers; fields keep their declared defaults, so
        /// UseInDescription starts true.
        /// </summary>
        public ScriptableSkillStatistic() { }

        /// <summary>
        /// Builds a statistic from a raw value string; Type stays at its default until it is set.
        /// </summary>
        public ScriptableSkillStatistic(string valuesStr, bool isScriptable)
        {
            Values = valuesStr;
            IsScriptable = isScriptable;
        }

        [JsonIgnore]
        private bool initedDictionary = false;

        [SerializeField]
        private SkillDescriptionStatisticType type;

        /// <summary>
        /// Holds a number read with float.Parse, or a formula for SkillManager.Interpreter when
        /// isScriptable is set, or nothing so that the Lobby reads the value from SkillData.
        /// </summary>
        [SerializeField]
        private string values;

        [SerializeField]
        private bool isScriptable;

        /// <summary>
        /// Turns on GetCustomizedValue in ToString and is the only way the statistic shows in
        /// Tooltip display.
        /// </summary>
        [SerializeField]
        private bool isCustomized;

        /// <summary>
        /// Selects which entry of the customization lists GetCustomizedValue reads. The inspector
        /// limits it to 0..2, so both lists need at least customizationIndex + 1 entries.
        /// </summary>
        [SerializeField]
        [Range(0, 2)]
        private int customizationIndex;

        [SerializeField]
        private string unit;

        /// <summary>
        /// Stored values are fractions. When this is set, displayed values are multiplied by 100,
        /// and in the Lobby they are followed by a percent sign.
        /// </summary>
        [SerializeField]
        private bool isPercentage;

        [SerializeField]
        private bool showNegatedValue;

        /// <summary>
        /// When false, ToString returns an empty string for every display type.
        /// </summary>
        [SerializeField]
        bool useInDescription = true;

        public SkillDescriptionStatisticType Type { get { return type; } set { type = value; } }

        public string Values { get { return values; } set { values = value; } }

        public bool IsScriptable { get { return isScriptable; } set { isScriptable = value; } }

        public bool IsCustomized { get { return isCustomized; } set { isCustomized = value; } }

        public int CustomizationIndex { get { return customizationIndex; } set { customizationIndex = value; } }

        public bool UseInDescription { get { return useInDescription; } set { useInDescription = value; } }

        /// <summary>
        /// Reading runs localizeUnit, so the stored unit and the returned text can differ; the
        /// setter stores the raw unit.
        /// </summary>
        public string Unit { get { return localizeUnit(unit); } set { unit = value; } }

        public bool IsPercentage { get { return isPercentage; } set { isPercentage = value; } }

        public bool ShowNegatedValue { get { return showNegatedValue; } set { showNegatedValue = value; } }
        

        /// <summary>
        /// Key used for LanguageManager lookups; it is the enum name, the same key that
        /// defaultTranslation uses.
        /// </summary>
        public string LocalizationKey { get { return Type.ToString(); } }

        [JsonIgnore]
        private bool _triedToLocalize;

        /// <summary>
        /// Language that the cached name was resolved for; LocalizedName resolves again when the
        /// current language differs.
        /// </summary>
        [JsonIgnore]
        private dfLanguageCode localizedLanguage;

        [JsonIgnore]
        private string _localizedName = string.Empty;

        [JsonIgnore]
        public string LocalizedName
        {
            get
            {
                // Resolves again on a language switch, even after the setter assigned a name, or
                // on first use while nothing is cached.
                if (localizedLanguage != LanguageManager.instance.LanguageCode || (!_triedToLocalize && _localizedName.IsEmptyOrNull()))
                {
                    _localizedName = LanguageManager.GetLocalizedString(LocalizationKey);
                    // A lookup that returns empty or the key itself counts as untranslated. It
                    // falls through to defaultTranslation, then to the enum name, so a resolved
                    // name is never empty.
                    if (_localizedName.IsEmptyOrNull() || _localizedName == LocalizationKey)
                    {
                        if (!defaultTranslation.TryGetValue(Type.ToString(), out _localizedName))
                            _localizedName = Type.ToString();
                    }

                    // Recorded after resolving, so the next read only resolves again on a language
                    // switch.
                    localizedLanguage = LanguageManager.instance.LanguageCode;
                    _triedToLocalize = true;
                }

                return _localizedName;
            }
            set
            {
                // A name set here is kept only until the language changes.
                _localizedName = value;
                _triedToLocalize = true;
            }
        }

        public override string ToString()
        {
            // Plain Type:Values form, for example "Cooldown:8"; Values must be non-null here.
            return Type.ToString() + ":" + Values.ToString();
        }

        /// <summary>
        /// Returns one markup line of a description. It is empty when UseInDescription is false, or
        /// in Tooltip display when the statistic is not customized. customization comes from
        /// skillData, and customizationValues holds the player's picks at the same indexes;
        /// customization is applied only when both are non-null. Outside the Lobby,
        /// interpretationData must be non-null because its skill level is read.
        /// </summary>
        public string ToString(OutGameDisplayType displayType, SkillData skillData, List<int> customizationValues = null, Color32? defaultColor = null, AbilityCalculator.InterpretationData interpretationData = null )
        {
            var stringBuilder = new StringBuilder();


            if (!UseInDescription)
                return String.Empty;

            if (displayType == OutGameDisplayType.Tooltip && !IsCustomized)
                return String.Empty;

            // Copied into a List so that GetCustomizedValue can index it by customizationIndex.
            var customization = skillData.customization.ToList();

            // White unless the caller passes a colour; used for the label and as the fallback
            // value colour in GetColor.
            Color32 color = defaultColor.HasValue ? defaultColor.Value : (Color32)Color.white;

			// The line opens with a break and a closing span so it can follow earlier description
			// text. The icon is white, the label uses color, and the value colour comes from
			// GetColor by Type. Colours are written as RRGGBB hex, so (255,128,0) gives FF8000.
			stringBuilder.Append("<br/></span><span style=\"color:#FFFFFF\">");
            stringBuilder.Append( GetIcon());
            stringBuilder.Append("</span><span style=\"color:#");
            stringBuilder.Append(color.r.ToString("X2"));
            stringBuilder.Append(color.g.ToString("X2"));
            stringBuilder.Append(color.b.ToString("X2"));
            stringBuilder.Append("\"> ");
            stringBuilder.Append(LocalizedName);
            stringBuilder.Append(": </span><span style=\"color:#");
			stringBuilder.Append(GetColor(color));
			stringBuilder.Append("\">");

            if (displayType == OutGameDisplayType.Lobby)
            {
                // Empty Values means an older configuration. The number comes straight from
                // SkillData through GetSkillDataValue, with no customization or percentage
                // scaling.
                if (Values.IsEmptyOrNull())
                    stringBuilder.Append(GetSkillDataValue(skillData, type));
                else if (!IsScriptable)
                {
                    // A plain number with a customization is parsed and shifted by the player's
                    // pick. A percentage is then scaled by 100, and the result is rounded to two
                    // places.
                    if (isCustomized && customization != null && customizationValues != null)
                    {
                        float valueTmp = float.Parse(Values);
                        float customValue = GetCustomizedValue(valueTmp, customization, customizationValues);
                        if (isPercentage)
                            customValue *= 100;

                        stringBuilder.Append(Math.Round(customValue, 2).ToString());
                    }
                    else
                    {
                        float rawValue;
                        // A percentage that parses is scaled, so "0.25" becomes 25 and then "25%"
                        // below. Anything that does not parse is shown as typed.
                        if (isPercentage && float.TryParse(Values, out rawValue))
                            stringBuilder.Append(Math.Round(rawValue * 100, 2).ToString());
                        else
                            stringBuilder.Append(Values);
                    }
                }
                else
                {
                    // The caller's interpretationData is replaced by a fresh one, so the formula
                    // is evaluated only with the level set in the loop below.
                    var descriptionStatsData = new AbilityCalculator.DescriptionStatsData();
                    interpretationData = new AbilityCalculator.InterpretationData(descriptionStatsData);

                    List<float> valueStr = new List<float>();

                    // Evaluates the formula once per level, 1 through MaxLevel inclusive. Each
                    // result is rounded to two places before customization and percentage scaling.
                    // MaxLevel must be at least 1, because valueStr[0] is read afterwards.
                    for (int i = 1; i <= skillData.MaxLevel; i++)
                    {
                        interpretationData.descriptionStatsData.Level = i;
                        float value =
                            (float)
                                Math.Round(
                                    SkillManager.Interpreter.Calculate(Values, interpretationData), 2);

                        if (isCustomized && customization != null && customizationValues != null)
                        {
                            float customValue = GetCustomizedValue(value, customization, customizationValues);
                            if (isPercentage)
                                customValue *= 100;

                            valueStr.Add(customValue);
                        }
                        else
                        {
                            if (isPercentage)
                                value *= 100;

                            valueStr.Add(value);
                        }

                    }

                    // If the levels differ, they are joined with the unit and percent sign after
                    // each value but the last, whose unit is added after this branch. For example,
                    // 10, 15 and 20 with unit s give "10s / 15s / 20s". If every level gives the
                    // same number, it is shown once.
                    if( valueStr.Distinct().Count() > 1)
                    {
                        for (int i = 0; i < valueStr.Count; i++)
                        {
                            if(i != 0)
                            {
                                stringBuilder.Append(Unit);
                                if (isPercentage)
                                    stringBuilder.Append("%");
                                stringBuilder.Append(" / ");
                            }
                            stringBuilder.Append(Math.Round(valueStr[i], 2).ToString());
                        } 
                    }
                    else
                    {
                        stringBuilder.Append(Math.Round(valueStr[0], 2).ToString());
                    }
                }

                // The unit and percent sign follow every Lobby value, including the
                // GetSkillDataValue path, and the newline ends the Lobby line.
                stringBuilder.Append(Unit);
                if (isPercentage)
                    stringBuilder.Append("%");
                stringBuilder.Append("\n");
            }
            else
            {
                // Outside the Lobby the formula is evaluated at the skill's current level, raised
                // to 1 if lower. Only the level is passed on, not the caller's other
                // interpretation data. Values goes to the interpreter whether or not IsScriptable
                // is set.
                interpretationData = new AbilityCalculator.InterpretationData(new AbilityCalculator.DescriptionStatsData { Level = Math.Max(interpretationData.skill.Level, 1) });

                float value =
                    (float) Math.Round(SkillManager.Interpreter.Calculate(Values, interpretationData), 2);

                // No unit or percent sign is appended on this path, unlike the Lobby path.
                if (isCustomized && customization != null && customizationValues != null)
                {
                    float customValue = GetCustomizedValue(value, customization, customizationValues);
                    if (isPercentage)
                        customValue *= 100;

                    stringBuilder.Append(Math.Round(customValue, 2).ToString());
                }
                else
                {
                    if (isPercentage)
                        value *= 100;

                    stringBuilder.Append(Math.Round(value, 2).ToString());
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Only the units "s" and "m" are translated, and only for Russian; every other unit is
        /// returned unchanged.
        /// </summary>
        private string localizeUnit(string unit)
        {
            if (unit == "s")
            {
                if (LanguageManager.instance.LanguageCode == dfLanguageCode.RU)
                    return "сек";
                return "s";
            }

            if (unit == "m")
            {
                if (LanguageManager.instance.LanguageCode == dfLanguageCode.RU)
                    return "м";
                return "m";
            }

            return unit;
        }

        /// <summary>
        /// Returns the value colour as RRGGBB hex: mana-type stats are blue, control and timing
        /// stats gray, damage stats red, Scale purple and heals green. Any other type keeps
        /// defaultColor. Reassigning defaultColor changes only the local copy, since Color32 is a
        /// struct.
        /// </summary>
        private string GetColor(Color32 defaultColor)
        {
            StringBuilder colorString = new StringBuilder();

            switch (Type)
            {
                case SkillDescriptionStatisticType.Mana:
                case SkillDescriptionStatisticType.Focus:
                case SkillDescriptionStatisticType.ManaRegenPerSecond:
                    defaultColor = OutGameColor.blueColor;
                    break;
                case SkillDescriptionStatisticType.Cooldown:
                case SkillDescriptionStatisticType.Knockback:
                case SkillDescriptionStatisticType.RootDuration:
                case SkillDescriptionStatisticType.CastTime:
				case SkillDescriptionStatisticType.Slow:
				case SkillDescriptionStatisticType.SlowPerBreach:
				case SkillDescriptionStatisticType.SlowNova:
                    defaultColor = OutGameColor.grayColor;
                    break;
				case SkillDescriptionStatisticType.Damage:
				case SkillDescriptionStatisticType.DamagePerSecond:
				case SkillDescriptionStatisticType.DamagePerHalfSecond:
				case SkillDescriptionStatisticType.CresentDamage:
				case SkillDescriptionStatisticType.TrailDamage:
				case SkillDescriptionStatisticType.ExplosionDamage:
				case SkillDescriptionStatisticType.DamagePerBreach:
				case SkillDescriptionStatisticType.DamageNova:
				case SkillDescriptionStatisticType.DamagePillar:
				case SkillDescriptionStatisticType.DamageMeteor:
				case SkillDescriptionStatisticType.DamageExplosion:
				case SkillDescriptionStatisticType.DamageWall:
				case SkillDescriptionStatisticType.DamageSpire:
				case SkillDescriptionStatisticType.SlashDamage:
				case SkillDescriptionStatisticType.FinalSlashDamage:
				case SkillDescriptionStatisticType.AttackBonus:
				case SkillDescriptionStatisticType.AdditionalDamagePerLevel:
				case SkillDescriptionStatisticType.DamageBoost:
				case SkillDescriptionStatisticType.DamageDualWield:
                    defaultColor = OutGameColor.redColor;
                    break;
                case SkillDescriptionStatisticType.Scale:
                    defaultColor = OutGameColor.purpleColor;
                    break;
				case SkillDescriptionStatisticType.Heal:
				case SkillDescriptionStatisticType.HealPerEnemy:
				case SkillDescriptionStatisticType.HealPerSecond:
                    defaultColor = OutGameColor.greenColor;
                    break;
            }
            colorString.Append(defaultColor.r.ToString("X2"));
            colorString.Append(defaultColor.g.ToString("X2"));
            colorString.Append(defaultColor.b.ToString("X2"));
            return colorString.ToString();
        }

        /// <summary>
        /// Maps Type to an image tag for the markup. Types with no case, and None, give an empty
        /// string, so the label follows the empty white span directly.
        /// </summary>
        private string GetIcon()
        {
			string iconString = string.Empty;

            switch (Type)
            {
                case SkillDescriptionStatisticType.Mana:
                    iconString = "<img src=\"Mana\"/>";
                    break;
                case SkillDescriptionStatisticType.ManaRegenPerSecond:
                    iconString = "<img src=\"ManaRegen\"/>";
                    break;
                case SkillDescriptionStatisticType.Focus:
                    iconString = "<img src=\"focus\"/>";
                    break;
                case SkillDescriptionStatisticType.Stun:
                case SkillDescriptionStatisticType.StunPillar:
                    iconString = "<img src=\"stun\"/>";
                    break;
                case SkillDescriptionStatisticType.Cooldown:
                    iconString = "<img src=\"cooldown\"/>";
                    break;
                case SkillDescriptionStatisticType.Uptime:
                case SkillDescriptionStatisticType.UptimeChanneling:
                case SkillDescriptionStatisticType.UptimeGargoyle:
                    iconString = "<img src=\"uptime\"/>";
                    break;
                case SkillDescriptionStatisticType.Silence:
                    iconString = "<img src=\"silence\"/>";
                    break;
				case SkillDescriptionStatisticType.TrailUptime:
				case SkillDescriptionStatisticType.WallUptime:
				case SkillDescriptionStatisticType.RootDuration:
				case SkillDescriptionStatisticType.CastTime:
				case SkillDescriptionStatisticType.BreachUptime:
				case SkillDescriptionStatisticType.SlowUptime:
				case SkillDescriptionStatisticType.LifeTime:
					iconString = "<img src=\"uptime\"/>";
					break;
				case SkillDescriptionStatisticType.Damage:
				case SkillDescriptionStatisticType.DamagePerSecond:
				case SkillDescriptionStatisticType.DamagePerHalfSecond:
				case SkillDescriptionStatisticType.CresentDamage:
				case SkillDescriptionStatisticType.TrailDamage:
				case SkillDescriptionStatisticType.ExplosionDamage:
				case SkillDescriptionStatisticType.DamagePerBreach:
				case SkillDescriptionStatisticType.DamageNova:
				case SkillDescriptionStatisticType.DamagePillar:
				case SkillDescriptionStatisticType.DamageMeteor:
				case SkillDescriptionStatisticType.DamageExplosion:
				case SkillDescriptionStatisticType.DamageWall:
				case SkillDescriptionStatisticType.DamageSpire:
				case SkillDescriptionStatisticType.SlashDamage:
				case SkillDescriptionStatisticType.FinalSlashDamage:
				case SkillDescriptionStatisticType.AttackBonus:
				case SkillDescriptionStatisticType.AdditionalDamagePerLevel:
				case SkillDescriptionStatisticType.DamageBoost:
				case SkillDescriptionStatisticType.DamageDualWield:
                    iconString = "<img src=\"damage-skill\"/>";
                    break;
                case SkillDescriptionStatisticType.Range:
				case SkillDescriptionStatisticType.BarrageWidth:
				case SkillDescriptionStatisticType.SlashRange:
				case SkillDescriptionStatisticType.FinalSlashRange:
                    iconString = "<img src=\"range\"/>";
                    break;
                case SkillDescriptionStatisticType.Radius:
				case SkillDescriptionStatisticType.RadiusNova:
				case SkillDescriptionStatisticType.RadiusPillar:
				case SkillDescriptionStatisticType.RadiusSpire:
                    iconString = "<img src=\"radius\"/>";
                    break;
                case SkillDescriptionStatisticType.ConeAngle: 
                    iconString = "<img src=\"angle\"/>";
                    break;
                case SkillDescriptionStatisticType.Knockback:
                    iconString = "<img src=\"knockback\"/>";
                    break;
                case SkillDescriptionStatisticType.Slow:
				case SkillDescriptionStatisticType.SlowPerBreach:
				case SkillDescriptionStatisticType.SlowNova:
                    iconString = "<img src=\"movement-speed-debuff\"/>";
                    break;
				case SkillDescriptionStatisticType.MovementSpeedBonus:
					iconString = "<img src=\"movement-speed-buff\"/>";
					break;
                case SkillDescriptionStatisticType.Scale:
                    iconString = "<img src=\"AbilityPower\"/>";
                    break;
                case SkillDescriptionStatisticType.AbsorbInstances:
                    iconString = "<img src=\"absorb-instances\"/>";
                    break;
				case SkillDescriptionStatisticType.Heal:
				case SkillDescriptionStatisticType.HealPerEnemy:
                    iconString = "<img src=\"heal\"/>";
                    break;
				case SkillDescriptionStatisticType.HealPerSecond:
					iconString = "<img src=\"HealthRegen\"/>";
					break;
                case SkillDescriptionStatisticType.SunderArmor:
                    iconString = "<img src=\"armor-buff\"/>";
                    break;
                case SkillDescriptionStatisticType.ArmorDebuff:
					iconString = "<img src=\"armor-debuff\"/>";
                    break;
				case SkillDescriptionStatisticType.PowerBoost:
					iconString = "<img src=\"power-scale\"/>";
					break;
				case SkillDescriptionStatisticType.None:
                    break;
            }

            return iconString;
		}
		
		// this is to keep the compatibility with old skill configuration
		// choices default to the skillData values
		private string GetSkillDataValue(SkillData skillData, SkillDescriptionStatisticType type)
		{
			// Only these six types have a SkillData source; any other type with empty Values shows
			// nothing before its unit. Scale is stored as a fraction and shown multiplied by 100.
			switch (type) {
			case SkillDescriptionStatisticType.RadiusNova:
				return skillData.explosionRange.ToString();
			case SkillDescriptionStatisticType.Scale:
				return (skillData.abilityScale * 100).ToString();
			case SkillDescriptionStatisticType.Mana:
				return skillData.manaCost.ToString();
			case SkillDescriptionStatisticType.Cooldown:
				return skillData.coolDown.ToString();
			case SkillDescriptionStatisticType.Range:
				return skillData.range.ToString();
			case SkillDescriptionStatisticType.Uptime:
				return skillData.workTime.ToString();
			}

			return string.Empty;
		}

        /// <summary>
        /// Shifts baseValue by the player's pick. The stored pick minus 2 gives the number of
        /// steps, so a pick of 2 leaves the value unchanged, 4 gives +2 steps and 0 gives -2. Each
        /// step is the customization's value, negated when that customization's showNegatedValue is
        /// set.
        /// </summary>
        private float GetCustomizedValue(float baseValue, List<SkillCustomizationData> customization, List<int> customizationValues)
        {
            var thisCustomization = customization[customizationIndex];
            var thisCustomizationValue = customizationValues[customizationIndex] - 2;
            float customValue = 0;

            float coef = thisCustomization.showNegatedValue ? -1 : 1;

            // A percentage customization adds directly to a base that is already a percentage, for
            // example 0.3 + 2 × 0.1 = 0.5. Otherwise it scales the base, for example 10 × (1 + 2 ×
            // 0.1) = 12.
            if (thisCustomization.isPercentage)
            {
                if (thisCustomization.baseValueIsPercentage)
                {
                    customValue = baseValue + (thisCustomizationValue * thisCustomization.value * coef);
                }
                else
                {
                    customValue = baseValue * (1 + (thisCustomizationValue * thisCustomization.value * coef));
                }
            }
            else
            {
                // A flat customization adds its steps to the base, for example 5 + (-1 × 2) = 3.
                customValue = baseValue + (thisCustomizationValue * thisCustomization.value * coef);
            }
            return customValue;
        }

    }
}
