/*
 * Reads a player's four match totals from the server's dictionary into one object.
 */
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>A player's totals over all matches.</summary>
    public class OverallMatchStatistics
    {
        public int TotalKills { get; set; }

        public int TotalDeaths { get; set; }

        public int TotalWins { get; set; }

        public int TotalMatches { get; set; }

        /// <summary>
        /// There is no null check here: the dictionary goes straight to each Wire.GetInt call, and
        /// each total is copied by its own key name.
        /// </summary>
        internal static OverallMatchStatistics FromWire(Dictionary<string, object> d)
        {
            OverallMatchStatistics s = new OverallMatchStatistics();
            s.TotalKills = Wire.GetInt(d, "TotalKills");
            s.TotalDeaths = Wire.GetInt(d, "TotalDeaths");
            s.TotalWins = Wire.GetInt(d, "TotalWins");
            s.TotalMatches = Wire.GetInt(d, "TotalMatches");
            return s;
        }
    }
}
