using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Model;

namespace Galmetec.ServerEngine.Client.Service
{
    /// <summary>
    /// Used by the headless game server (no player login) to record matches it runs. Calls
    /// block; null means the call failed.
    /// </summary>
    public class HeadlessMatchService : ServiceBase
    {
        public HeadlessMatchService() : base("HeadlessMatch")
        {
        }

        /// <summary>Records a new match with its players; the answer carries its Id.</summary>
        public Match StartMatch(Match match)
        {
            return Match.FromWire(Call("StartMatch", Args("Match", match.ToWire())) as Dictionary<string, object>);
        }

        /// <summary>Ends the match with its winners and kills (match.Id, WinnerUserIds, Kills).</summary>
        public Match FinishMatch(Match match)
        {
            return Match.FromWire(Call("FinishMatch", Args("Match", match.ToWire())) as Dictionary<string, object>);
        }
    }
}
