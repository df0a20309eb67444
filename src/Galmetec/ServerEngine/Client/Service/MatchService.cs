using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Model;

namespace Galmetec.ServerEngine.Client.Service
{
    /// <summary>
    /// The logged-in player's matches: joining a match record, the last match (for reconnects)
    /// and the rewards after a match. Every call blocks; null means the call failed.
    /// </summary>
    public class MatchService : ServiceBase
    {
        public MatchService() : base("Match")
        {
        }

        /// <summary>Joins the unfinished match of the same room, or starts its record.</summary>
        public Match StartMatch(Match match)
        {
            return Match.FromWire(Call("StartMatch", Args("Match", match.ToWire())) as Dictionary<string, object>);
        }

        /// <summary>The player's last match; null when none or on failure.</summary>
        public Match GetLastUserMatch()
        {
            return Match.FromWire(Call("GetLastUserMatch", null) as Dictionary<string, object>);
        }

        /// <summary>The player's reward for the match (made once; asking again gives the same).</summary>
        public Reward GetAfterMatchRewards(int matchId)
        {
            return Reward.FromWire(Call("GetAfterMatchRewards", Args("MatchId", matchId)) as Dictionary<string, object>);
        }
    }
}
