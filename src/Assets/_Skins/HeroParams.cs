using System;
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Model;

namespace Assets._Skins
{
	/// <summary>
	/// What a player takes into a match: skin parts, consumables, the stat items and the chosen
	/// skill upgrades.
	/// </summary>
	[Serializable]
	public class HeroParams
	{
		public const int SkillCount = 4;

		/// <summary>
		/// An equipped item whose stats the hero gets: its definition id and adfixes.
		/// </summary>
		[Serializable]
		public class StatItem
		{
			public string item;
			public List<string> prefixes = new List<string>();
			public string suffix;
			public bool isLegendary;

			public StatItem()
			{
			}

			/// <summary>
			/// A null item gives an empty entry.
			/// </summary>
			public StatItem(Item source)
			{
				if (source == null)
					return;
				item = source.DefId;
				if (source.PrefixName != null)
					prefixes = new List<string>(source.PrefixName);
				suffix = source.SuffixName;
			}
		}

		/// <summary>
		/// The upgrade picked for each of a skill's three upgrade rows.
		/// </summary>
		[Serializable]
		public struct SkillCustomization
		{
			public byte first;
			public byte second;
			public byte third;
		}

		public string armor = string.Empty;
		public string weapon = string.Empty;
		public string potion = string.Empty;
		public string bomb = string.Empty;
		public StatItem belt;
		public StatItem gloves;
		public StatItem boots;
		public SkillCustomization[] skillCustomizations = new SkillCustomization[SkillCount];
	}
}
