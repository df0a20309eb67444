// Stand-in for the game's backend server: match records (start, players, finish) and the rewards
// a player collects after a match, held in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class MatchRecord
    {
        public int Id;
        public string RoomName;
        public string MapName;
        public string GameMode;
        public DateTime StartedAt;
        /// <summary>An unfinished match carries year 9999, as the client's reconnect check reads.</summary>
        public DateTime FinishedAt = Unfinished;
        public List<int> UserIds = new List<int>();
        public List<int> WinnerUserIds = new List<int>();
        public Dictionary<int, int> Kills = new Dictionary<int, int>();
        public readonly Dictionary<int, Dictionary<string, object>> Rewards = new Dictionary<int, Dictionary<string, object>>();

        public static readonly DateTime Unfinished = new DateTime(9999, 12, 31, 0, 0, 0, DateTimeKind.Utc);

        public Dictionary<string, object> ToWire()
        {
            var d = new Dictionary<string, object>();
            d["Id"] = Id;
            d["RoomName"] = RoomName;
            d["MapName"] = MapName;
            d["GameMode"] = GameMode;
            d["StartedAt"] = StartedAt.Ticks;
            d["FinishedAt"] = FinishedAt.Ticks;
            d["UserIds"] = UserIds.Cast<object>().ToList();
            d["WinnerUserIds"] = WinnerUserIds.Cast<object>().ToList();
            return d;
        }
    }

    public partial class BackendServer
    {
        public const int ExperiencePerMinute = 10;
        public const int WinExperience = 50;

        readonly List<MatchRecord> matches = new List<MatchRecord>();
        int nextMatchId = 1;

        MatchRecord FindMatch(int id)
        {
            return matches.FirstOrDefault(m => m.Id == id);
        }

        void ReadPlayers(MatchRecord match, Dictionary<string, object> sent)
        {
            foreach (var id in StrList(sent, "UserIds"))
            {
                int userId;
                if (int.TryParse(id, out userId) && !match.UserIds.Contains(userId))
                    match.UserIds.Add(userId);
            }
        }

        void Finish(MatchRecord match, DateTime when)
        {
            if (match.FinishedAt != MatchRecord.Unfinished)
                return;
            match.FinishedAt = when;
        }

        /// <summary>
        /// The reward is made once per player and match: 10 experience a started minute played (at
        /// least 10) and 50 more for a win; a tenth of it in each reagent; one item of the server's
        /// catalogue as plunder; a winner's mysterious chest rolls another item, or a new inventory
        /// page when there are no items to roll.
        /// </summary>
        Dictionary<string, object> MakeReward(MatchRecord match, Profile p)
        {
            Dictionary<string, object> reward;
            if (match.Rewards.TryGetValue(p.UserId, out reward))
                return reward;

            bool won = match.WinnerUserIds.Contains(p.UserId);
            int minutes = (int)Math.Ceiling((match.FinishedAt - match.StartedAt).TotalMinutes);
            int experience = Math.Max(ExperiencePerMinute, minutes * ExperiencePerMinute) + (won ? WinExperience : 0);
            int spoils = Math.Max(1, experience / 10);

            p.AccountExp += experience;
            p.AccountLevel = 1 + p.AccountExp / ExpPerAccountLevel;
            p.TotalMatches++;
            if (won)
                p.TotalWins++;
            int kills;
            if (match.Kills.TryGetValue(p.UserId, out kills))
                p.TotalKills += kills;
            AddReagents(p, spoils);

            reward = new Dictionary<string, object>();
            reward["MatchId"] = match.Id;
            reward["Experience"] = experience;
            var granted = new Dictionary<string, int>();
            foreach (var type in ReagentTypes)
                granted[type] = spoils;
            reward["SpoilsOfWar"] = ReagentsToWire(granted);

            var catalogue = itemDefinitions.Values.OrderBy(d => d.DefId, StringComparer.Ordinal).ToList();
            reward["Plunder"] = null;
            if (catalogue.Count > 0)
            {
                var plunder = GiveItem(p, catalogue[(match.Id + p.UserId) % catalogue.Count]);
                reward["Plunder"] = plunder.ToWire();
            }

            var chest = new Dictionary<string, object>();
            chest["IsRolled"] = won;
            chest["ItemRolled"] = null;
            chest["InventoryExpanderRolled"] = false;
            if (won)
            {
                if (catalogue.Count > 0)
                    chest["ItemRolled"] = GiveItem(p, catalogue[(match.Id + p.UserId + 1) % catalogue.Count]).ToWire();
                else if (p.PagesCount < MaxPages)
                {
                    p.PagesCount++;
                    chest["InventoryExpanderRolled"] = true;
                }
            }
            reward["MysteriousChestRolled"] = chest;

            match.Rewards[p.UserId] = reward;
            return reward;
        }

        void RegisterMatchHandlers()
        {
            // Called by the headless game server (no player session): records a started match.
            On("HeadlessMatch", "StartMatch", a =>
            {
                var sent = Dict(a, "Match") ?? new Dictionary<string, object>();
                var match = new MatchRecord
                {
                    Id = nextMatchId++,
                    RoomName = Str(sent, "RoomName"),
                    MapName = Str(sent, "MapName"),
                    GameMode = Str(sent, "GameMode"),
                    StartedAt = Clock()
                };
                ReadPlayers(match, sent);
                matches.Add(match);
                return match.ToWire();
            });
            On("HeadlessMatch", "FinishMatch", a =>
            {
                var sent = Dict(a, "Match") ?? new Dictionary<string, object>();
                var match = FindMatch(Int(sent, "Id"));
                if (match == null)
                    throw new BackendError(ErrorNotFound);
                foreach (var id in StrList(sent, "WinnerUserIds"))
                {
                    int userId;
                    if (int.TryParse(id, out userId) && !match.WinnerUserIds.Contains(userId))
                        match.WinnerUserIds.Add(userId);
                }
                var kills = Dict(sent, "Kills");
                if (kills != null)
                    foreach (var kv in kills)
                        match.Kills[Convert.ToInt32(kv.Key)] = Convert.ToInt32(kv.Value);
                Finish(match, Clock());
                return match.ToWire();
            });

            // A player's own start: joins the unfinished match of the same room, or starts one.
            On("Match", "StartMatch", a =>
            {
                var account = SessionAccount(a);
                var sent = Dict(a, "Match") ?? new Dictionary<string, object>();
                string room = Str(sent, "RoomName");
                var match = room == null ? null : matches.LastOrDefault(m => m.RoomName == room && m.FinishedAt == MatchRecord.Unfinished);
                if (match == null)
                {
                    match = new MatchRecord
                    {
                        Id = nextMatchId++,
                        RoomName = room,
                        MapName = Str(sent, "MapName"),
                        GameMode = Str(sent, "GameMode"),
                        StartedAt = Clock()
                    };
                    matches.Add(match);
                }
                if (!match.UserIds.Contains(account.UserId))
                    match.UserIds.Add(account.UserId);
                return match.ToWire();
            });
            On("Match", "GetLastUserMatch", a =>
            {
                var account = SessionAccount(a);
                var match = matches.LastOrDefault(m => m.UserIds.Contains(account.UserId));
                return match == null ? null : match.ToWire();
            });
            On("Match", "GetAfterMatchRewards", a =>
            {
                var p = SessionProfile(a);
                var match = FindMatch(Int(a, "MatchId"));
                if (match == null || !match.UserIds.Contains(p.UserId))
                    throw new BackendError(ErrorNotFound);
                // Asking for the rewards ends the match for good when no one finished it before.
                Finish(match, Clock());
                return MakeReward(match, p);
            });
        }
    }
}
