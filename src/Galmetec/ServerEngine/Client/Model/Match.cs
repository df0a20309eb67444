/*
 * Carries a match between the server's dictionaries and typed fields. FromWire reads ids, names,
 * dates and the player and winner lists. ToWire sends ids, names, both lists and the kill counts,
 * but no dates. Kills is only written out here, so a match read from the server keeps an empty
 * map.
 */
using System;
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// A match as the server records it. An unfinished match has FinishedAt in year 9999.
    /// </summary>
    public class Match
    {
        public Match()
        {
            UserIds = new List<int>();
            WinnerUserIds = new List<int>();
            Kills = new Dictionary<int, int>();
        }

        public int Id { get; set; }

        public string RoomName { get; set; }

        public string MapName { get; set; }

        public string GameMode { get; set; }

        public DateTime StartedAt { get; set; }

        public DateTime FinishedAt { get; set; }

        public List<int> UserIds { get; set; }

        public List<int> WinnerUserIds { get; set; }

        /// <summary>Kills by user id, sent when a match is finished.</summary>
        public Dictionary<int, int> Kills { get; set; }

        internal static Match FromWire(Dictionary<string, object> d)
        {
            // Null input gives null, not an empty match, so callers must check the result.
            if (d == null)
                return null;
            Match m = new Match();
            m.Id = Wire.GetInt(d, "Id");
            m.RoomName = Wire.GetString(d, "RoomName");
            m.MapName = Wire.GetString(d, "MapName");
            m.GameMode = Wire.GetString(d, "GameMode");
            m.StartedAt = Wire.GetDate(d, "StartedAt");
            m.FinishedAt = Wire.GetDate(d, "FinishedAt");
            // Ids arrive as strings and are parsed one by one; int.Parse throws on text that is
            // not an integer.
            foreach (string id in Wire.StringList(Wire.Get(d, "UserIds")))
                m.UserIds.Add(int.Parse(id));
            foreach (string id in Wire.StringList(Wire.Get(d, "WinnerUserIds")))
                m.WinnerUserIds.Add(int.Parse(id));
            return m;
        }

        internal Dictionary<string, object> ToWire()
        {
            // The kill map is rekeyed by the id's text, so user 42 with 3 kills goes out as "42":
            // 3.
            Dictionary<string, object> kills = new Dictionary<string, object>();
            foreach (KeyValuePair<int, int> kv in Kills)
                kills[kv.Key.ToString()] = kv.Value;
            return Wire.Args("Id", Id, "RoomName", RoomName, "MapName", MapName, "GameMode", GameMode,
                "UserIds", Wire.ToList(UserIds), "WinnerUserIds", Wire.ToList(WinnerUserIds), "Kills", kills);
        }
    }
}
