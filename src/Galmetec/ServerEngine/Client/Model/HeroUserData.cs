using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// A hero as the player's profile holds it: owned or not, level, experience and proficiency
    /// points. Proficiencies always hold the Item tree first and the Skill tree second.
    /// </summary>
    public class HeroUserData
    {
        /// <summary>Experience a hero needs for each level.</summary>
        public static int ExpPerLevel = 1000;

        public HeroUserData()
        {
            Level = 1;
            Proficiencies = new List<Proficiency>();
        }

        public string DefId { get; set; }

        public bool IsUnlocked { get; set; }

        public int Level { get; set; }

        public int Exp { get; set; }

        public List<Proficiency> Proficiencies { get; set; }

        /// <summary>0-100: how far Exp is into the current level.</summary>
        public float NextLevelProgressPercentage
        {
            get
            {
                if (ExpPerLevel <= 0)
                    return 0f;
                int into = Exp % ExpPerLevel;
                return into * 100f / ExpPerLevel;
            }
        }

        internal static HeroUserData FromWire(Dictionary<string, object> d)
        {
            HeroUserData hero = new HeroUserData();
            hero.DefId = Wire.GetString(d, "DefId");
            hero.IsUnlocked = Wire.GetBool(d, "IsUnlocked");
            hero.Level = Wire.GetInt(d, "Level");
            hero.Exp = Wire.GetInt(d, "Exp");
            List<Dictionary<string, object>> sent = Wire.GetDictList(d, "Proficiencies");
            foreach (ProficiencyType type in new[] { ProficiencyType.Item, ProficiencyType.Skill })
            {
                Proficiency p = new Proficiency();
                p.Type = type.ToString();
                foreach (Dictionary<string, object> s in sent)
                    if (Wire.GetString(s, "Type") == p.Type)
                        p.Points = Wire.GetInt(s, "Points");
                hero.Proficiencies.Add(p);
            }
            return hero;
        }

        internal static List<HeroUserData> ListFromWire(object value)
        {
            List<HeroUserData> list = new List<HeroUserData>();
            foreach (Dictionary<string, object> d in Wire.DictList(value))
                list.Add(FromWire(d));
            return list;
        }
    }
}
