/*
 * Calculate hands the formula to a Parser that reads it once, left to right, by recursive descent
 * (expression, then term, then factor), with one position shared by all its methods. Each bare
 * name is read through GetVariable. Any parse error, unknown function or trailing text is caught
 * in Calculate, logged, and makes the whole formula 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Evaluates the value formulas of skills: numbers, + - * /, parentheses, min(a,b), max(a,b) and
/// the variables of the skill and its caster (lvl, herolvl, ap, dmg, maxlife, life, lostlife,
/// maxmana, mana, armor, range, explosionrange, worktime, manacost, scale). Names are not case
/// sensitive; an unknown name counts as 0.
/// </summary>
public class AbilityCalculator
{
	/// <summary>
	/// Stands in for a skill when a description is worked out outside the game, for one level.
	/// </summary>
	public class DescriptionStatsData
	{
		public int Level { get; set; }

		public DescriptionStatsData()
		{
			Level = 1;
		}
	}

	/// <summary>
	/// Where the variables of a formula come from: a skill and its caster, or description data.
	/// </summary>
	public class InterpretationData
	{
		public IAttackerControllable sender;
		public Skill skill;
		public DescriptionStatsData descriptionStatsData;

		public InterpretationData(IAttackerControllable sender, Skill skill)
		{
			this.sender = sender;
			this.skill = skill;
		}

		public InterpretationData(DescriptionStatsData descriptionStatsData)
		{
			this.descriptionStatsData = descriptionStatsData;
		}
	}

	/// <summary>
	/// A null or empty formula gives 0. ExpectEnd makes leftover text an error, so "2 3" is logged
	/// and gives 0, not 2.
	/// </summary>
	public float Calculate(string formula, InterpretationData data)
	{
		if (string.IsNullOrEmpty(formula))
			return 0f;
		try
		{
			Parser parser = new Parser(formula, data, this);
			float result = parser.ParseExpression();
			parser.ExpectEnd();
			return result;
		}
		catch (Exception e)
		{
			Debug.LogError("[AbilityCalculator] Cannot calculate '" + formula + "': " + e.Message);
			return 0f;
		}
	}

	/// <summary>
	/// The value of a variable for the given data.
	/// </summary>
	public float GetVariable(string name, InterpretationData data)
	{
		string key = name.ToLowerInvariant();
		if (data == null)
			return 0f;

		// Description data answers only lvl or level; every other name is 0. This branch applies
		// only while no skill is set.
		if (data.descriptionStatsData != null && data.skill == null)
		{
			return key == "lvl" || key == "level" ? data.descriptionStatsData.Level : 0f;
		}

		Skill skill = data.skill;
		// The skill's TrueSender, when it has one, is used instead of data.sender for every caster
		// variable.
		IAttackerControllable sender = skill != null && skill.TrueSender != null ? skill.TrueSender : data.sender;
		// For a caster that is not a hero this is null, so ap, mana and maxmana give 0.
		IHeroControllable hero = sender as IHeroControllable;

		switch (key)
		{
			case "lvl":
			case "level":
				return skill != null ? skill.Level : 0f;
			case "herolvl":
				return sender != null ? sender.Lvl : 0f;
			case "ap":
				return hero != null ? hero.AbilityPower : 0f;
			case "dmg":
				return sender != null ? sender.Damage : 0f;
			case "maxlife":
				return sender != null ? sender.MaxLife : 0f;
			case "life":
				return sender != null ? sender.Life : 0f;
			case "lostlife":
				return sender != null ? sender.LostLife : 0f;
			case "maxmana":
				return hero != null ? hero.MaxMana : 0f;
			case "mana":
				return hero != null ? hero.Mana : 0f;
			case "armor":
				return sender != null ? sender.Armor : 0f;
			case "range":
				return skill != null ? skill.Range : 0f;
			case "explosionrange":
				return skill != null ? skill.ExplosionRange : 0f;
			case "worktime":
				return skill != null ? skill.WorkTime : 0f;
			case "manacost":
				return skill != null ? skill.ManaCost : 0f;
			case "scale":
				return skill != null ? skill.AbilityScale : 0f;
			default:
				return 0f;
		}
	}

	private class Parser
	{
		private readonly string text;
		private readonly InterpretationData data;
		private readonly AbilityCalculator calculator;
		/// <summary>
		/// This is the read cursor shared by all parse methods. Each method moves it past exactly
		/// what it consumed.
		/// </summary>
		private int pos;

		public Parser(string text, InterpretationData data, AbilityCalculator calculator)
		{
			this.text = text;
			this.data = data;
			this.calculator = calculator;
		}

		public void ExpectEnd()
		{
			SkipSpaces();
			if (pos < text.Length)
				throw new FormatException("unexpected '" + text[pos] + "' at " + pos);
		}

		/// <summary>
		/// + and - bind loosest and group from the left: "10-2-3" is (10-2)-3 = 5.
		/// </summary>
		public float ParseExpression()
		{
			float value = ParseTerm();
			while (true)
			{
				SkipSpaces();
				if (Match('+'))
					value += ParseTerm();
				else if (Match('-'))
					value -= ParseTerm();
				else
					return value;
			}
		}

		private float ParseTerm()
		{
			float value = ParseFactor();
			while (true)
			{
				SkipSpaces();
				if (Match('*'))
					value *= ParseFactor();
				else if (Match('/'))
				{
					float divisor = ParseFactor();
					// A zero divisor gives 0, not infinity: "5/0" is 0, and "5/(lvl-1)" at level 1
					// is also 0.
					value = divisor == 0 ? 0 : value / divisor;
				}
				else
					return value;
			}
		}

		private float ParseFactor()
		{
			SkipSpaces();
			// A unary sign applies to one factor and may repeat: "--2" is 2, and "-2*3" is (-2)*3
			// = -6.
			if (Match('-'))
				return -ParseFactor();
			if (Match('+'))
				return ParseFactor();
			if (Match('('))
			{
				float inner = ParseExpression();
				SkipSpaces();
				if (!Match(')'))
					throw new FormatException("missing ')'");
				return inner;
			}
			if (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
				return ParseNumber();
			if (pos < text.Length && (char.IsLetter(text[pos]) || text[pos] == '_'))
				return ParseName();
			throw new FormatException("unexpected end or character at " + pos);
		}

		private float ParseNumber()
		{
			int start = pos;
			// Any run of digits and dots is read, so "1.2.3" reaches float.Parse and throws. That
			// error is caught in Calculate, which returns 0.
			while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
				pos++;
			return float.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
		}

		private float ParseName()
		{
			int start = pos;
			while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
				pos++;
			string name = text.Substring(start, pos - start);
			SkipSpaces();
			// A name followed by '(' is a function call, even with spaces between them, as in "min
			// (a, b)".
			if (Match('('))
			{
				List<float> args = new List<float>();
				SkipSpaces();
				if (!Match(')'))
				{
					do
					{
						args.Add(ParseExpression());
						SkipSpaces();
					}
					while (Match(','));
					if (!Match(')'))
						throw new FormatException("missing ')' after arguments of " + name);
				}
				// Function names are lowercased here; variable names are lowercased in
				// GetVariable.
				return CallFunction(name.ToLowerInvariant(), args);
			}
			return calculator.GetVariable(name, data);
		}

		private static float CallFunction(string name, List<float> args)
		{
			switch (name)
			{
				case "min":
					// min() or max() with no arguments gives 0. An unknown function throws, which
					// zeroes the whole formula, while an unknown variable is only 0 where it
					// stands. For example, "max(2, lvl*3)" at level 1 gives 3.
					return args.Count == 0 ? 0 : Mathf.Min(args.ToArray());
				case "max":
					return args.Count == 0 ? 0 : Mathf.Max(args.ToArray());
				default:
					throw new FormatException("unknown function " + name);
			}
		}

		/// <summary>
		/// Consumes the character only when it matches, so callers can try several operators in
		/// turn.
		/// </summary>
		private bool Match(char c)
		{
			if (pos < text.Length && text[pos] == c)
			{
				pos++;
				return true;
			}
			return false;
		}

		private void SkipSpaces()
		{
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
				pos++;
		}
	}
}
