/*
 * Holds one hero proficiency: a type name stored as a string plus a list of tier indexes.
 * ProficiencyType converts between that string and the enum. The static limits are marked
 * JsonIgnore.
 */
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

namespace Galmetec.ServerEngine.Client.Model {
    public class HeroProficiency
    {
        [JsonIgnore]
        public static int ProficiencyMaxCount = 3;
        [JsonIgnore]
        public static int ProficiencyTresholdCount = 3;
        [JsonIgnore]
        public static int PointsMaxCount = 10;

        public HeroProficiency()
        {
            // Starts with ProficiencyMaxCount zero entries, which is three by default.
            this.TierIndexes = new List<int>();

            for (int i = 0; i < HeroProficiency.ProficiencyMaxCount; ++i) {
                this.TierIndexes.Add(0);
            }
        }

        public string Type {
            get;
            set;
        }
 
        public List<int> TierIndexes {
            get;
            set;
        }

        public ProficiencyType ProficiencyType {
            get {
                // Enum.Parse throws when Type is null or is not an enum member name.
                return (ProficiencyType)System.Enum.Parse (typeof(ProficiencyType), this.Type);
            }
            set {
                this.Type = value.ToString ();
            }
        }
    }
}
