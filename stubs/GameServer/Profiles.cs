// Stand-in for the game's backend server: player profiles (account level, reagents, owned heroes
// with their levels and proficiencies, match statistics) and the inventory pages and items (and
// the items each hero wears), held in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>An item kind the server can hand out (bought, rewarded or redeemed).</summary>
    public class ItemDefinition
    {
        public string DefId;
        public string ItemName;
        public string ItemType = "Armor";
        public int SizeX = 1;
        public int SizeY = 1;
        public string HeroDefId;
        public string SkinName;
        public string HeroParam;
        public string SkillId;
        public int ProficiencyTier;
        /// <summary>Reagents of each type granted when an item of this kind is salvaged.</summary>
        public int SalvageValue = 5;
    }

    public class ItemRecord
    {
        public int Id;
        public ItemDefinition Definition;
        public int PageNo;
        public int PosX;
        public int PosY;
        public bool IsInOverflow;
        /// <summary>The hero wearing the item; null while it lies in the inventory.</summary>
        public string EquippedBy;

        public Dictionary<string, object> ToWire()
        {
            var d = new Dictionary<string, object>();
            d["Id"] = Id;
            d["DefId"] = Definition.DefId;
            d["ItemName"] = Definition.ItemName ?? Definition.DefId;
            d["ItemType"] = Definition.ItemType;
            d["SizeX"] = Definition.SizeX;
            d["SizeY"] = Definition.SizeY;
            d["HeroDefId"] = Definition.HeroDefId;
            d["SkinName"] = Definition.SkinName;
            d["HeroParam"] = Definition.HeroParam;
            d["SkillId"] = Definition.SkillId;
            d["ProficiencyTier"] = Definition.ProficiencyTier;
            d["PageNo"] = PageNo;
            d["PosX"] = PosX;
            d["PosY"] = PosY;
            d["IsInOverflow"] = IsInOverflow;
            d["EquippedBy"] = EquippedBy;
            return d;
        }
    }

    public class HeroRecord
    {
        public string DefId;
        public bool IsUnlocked;
        public int Level = 1;
        public int Exp;
        public Dictionary<string, int> ProficiencyPoints = new Dictionary<string, int>();

        public Dictionary<string, object> ToWire()
        {
            var d = new Dictionary<string, object>();
            d["DefId"] = DefId;
            d["IsUnlocked"] = IsUnlocked;
            d["Level"] = Level;
            d["Exp"] = Exp;
            d["Proficiencies"] = ProficiencyPoints.Select(p =>
            {
                var prof = new Dictionary<string, object>();
                prof["Type"] = p.Key;
                prof["Points"] = p.Value;
                return (object)prof;
            }).ToList();
            return d;
        }
    }

    public class Profile
    {
        public int UserId;
        public int AccountLevel = 1;
        public int AccountExp;
        public Dictionary<string, int> Reagents = new Dictionary<string, int>();
        public List<HeroRecord> Heroes = new List<HeroRecord>();
        public int PagesCount = 1;
        public List<ItemRecord> Items = new List<ItemRecord>();
        public int TotalKills;
        public int TotalDeaths;
        public int TotalWins;
        public int TotalMatches;
        public int SkillRatingRankedSolo = 1000;
        public int SkillRatingRankedTeam = 1000;
        public int SkillRatingNonRankedSolo = 1000;
        public int SkillRatingNonRankedTeam = 1000;
    }

    public partial class BackendServer
    {
        public const int PageWidth = 8;
        public const int PageHeight = 7;
        public const int MaxPages = 8;
        public const int ExpPerAccountLevel = 1000;

        /// <summary>Reagent kinds every profile holds, by name.</summary>
        public readonly List<string> ReagentTypes = new List<string> { "Air", "Earth", "Fire", "Thunder", "Water", "Spirit" };
        /// <summary>Quantity of each reagent a new profile starts with.</summary>
        public int StartingReagents = 100;
        /// <summary>Heroes a new profile owns from the start.</summary>
        public readonly List<string> StartingHeroes = new List<string>();

        readonly Dictionary<int, Profile> profiles = new Dictionary<int, Profile>();
        readonly Dictionary<string, ItemDefinition> itemDefinitions = new Dictionary<string, ItemDefinition>();
        int nextItemId = 1;

        public Profile GetProfile(int userId)
        {
            Profile p;
            profiles.TryGetValue(userId, out p);
            return p;
        }

        public void AddItemDefinition(ItemDefinition definition)
        {
            lock (sync)
                itemDefinitions[definition.DefId] = definition;
        }

        Profile EnsureProfile(int userId)
        {
            Profile p = GetProfile(userId);
            if (p != null)
                return p;
            p = new Profile { UserId = userId };
            foreach (var type in ReagentTypes)
                p.Reagents[type] = StartingReagents;
            foreach (var hero in StartingHeroes)
                p.Heroes.Add(new HeroRecord { DefId = hero, IsUnlocked = true });
            // Every other hero on sale is listed too, locked until bought.
            foreach (var product in products.Where(x => x.ProductType == "Hero"))
            {
                if (FindHero(p, product.GameId) == null)
                    p.Heroes.Add(new HeroRecord { DefId = product.GameId, IsUnlocked = false });
            }
            profiles[userId] = p;
            return p;
        }

        Profile SessionProfile(Dictionary<string, object> args)
        {
            var account = SessionAccount(args);
            var p = GetProfile(account.UserId);
            if (p == null)
                throw new BackendError(ErrorNotFound);
            return p;
        }

        Dictionary<string, object> ProfileToWire(Profile p)
        {
            var account = FindAccount(p.UserId);
            var d = new Dictionary<string, object>();
            d["UserId"] = p.UserId;
            d["Username"] = account == null ? null : account.Username;
            d["AccountLevel"] = p.AccountLevel;
            d["AccountExp"] = p.AccountExp;
            d["Reagents"] = ReagentsToWire(p.Reagents);
            d["Characters"] = p.Heroes.Select(h => (object)h.ToWire()).ToList();
            d["PagesCount"] = p.PagesCount;
            var stats = new Dictionary<string, object>();
            stats["TotalKills"] = p.TotalKills;
            stats["TotalDeaths"] = p.TotalDeaths;
            stats["TotalWins"] = p.TotalWins;
            stats["TotalMatches"] = p.TotalMatches;
            d["OverallMatchStatistics"] = stats;
            d["SkillRating_RankedSolo"] = p.SkillRatingRankedSolo;
            d["SkillRating_RankedTeam"] = p.SkillRatingRankedTeam;
            d["SkillRating_NonRankedSolo"] = p.SkillRatingNonRankedSolo;
            d["SkillRating_NonRankedTeam"] = p.SkillRatingNonRankedTeam;
            return d;
        }

        Dictionary<string, object> ProfileDtoToWire(Profile p)
        {
            var account = FindAccount(p.UserId);
            var d = new Dictionary<string, object>();
            d["UserId"] = p.UserId;
            d["Username"] = account == null ? null : account.Username;
            d["AccountLevel"] = p.AccountLevel;
            return d;
        }

        static List<object> ReagentsToWire(Dictionary<string, int> reagents)
        {
            return reagents.Select(r =>
            {
                var d = new Dictionary<string, object>();
                d["ReagentType"] = r.Key;
                d["Quantity"] = r.Value;
                return (object)d;
            }).ToList();
        }

        Dictionary<string, object> InventoryToWire(Profile p)
        {
            var d = new Dictionary<string, object>();
            d["PagesCount"] = p.PagesCount;
            d["Items"] = p.Items.Where(i => !i.IsInOverflow && i.EquippedBy == null).Select(i => (object)i.ToWire()).ToList();
            d["OverflowItems"] = p.Items.Where(i => i.IsInOverflow).Select(i => (object)i.ToWire()).ToList();
            d["EquippedItems"] = p.Items.Where(i => i.EquippedBy != null).Select(i => (object)i.ToWire()).ToList();
            return d;
        }

        bool Fits(Profile p, ItemRecord skip, int page, int x, int y, int sx, int sy)
        {
            if (page < 0 || page >= p.PagesCount || x < 0 || y < 0 || x + sx > PageWidth || y + sy > PageHeight)
                return false;
            foreach (var other in p.Items)
            {
                if (other == skip || other.IsInOverflow || other.EquippedBy != null || other.PageNo != page)
                    continue;
                if (x < other.PosX + other.Definition.SizeX && other.PosX < x + sx &&
                    y < other.PosY + other.Definition.SizeY && other.PosY < y + sy)
                    return false;
            }
            return true;
        }

        bool FindFreeSpot(Profile p, int sx, int sy, out int page, out int x, out int y)
        {
            for (page = 0; page < p.PagesCount; page++)
                for (y = 0; y + sy <= PageHeight; y++)
                    for (x = 0; x + sx <= PageWidth; x++)
                        if (Fits(p, null, page, x, y, sx, sy))
                            return true;
            page = x = y = 0;
            return false;
        }

        /// <summary>Gives an item: at the first free place of the pages, or into the overflow.</summary>
        ItemRecord GiveItem(Profile p, ItemDefinition def)
        {
            var item = new ItemRecord { Id = nextItemId++, Definition = def };
            int page, x, y;
            if (FindFreeSpot(p, def.SizeX, def.SizeY, out page, out x, out y))
            {
                item.PageNo = page;
                item.PosX = x;
                item.PosY = y;
            }
            else
            {
                item.IsInOverflow = true;
            }
            p.Items.Add(item);
            return item;
        }

        ItemDefinition FindItemDefinition(string defId)
        {
            ItemDefinition def;
            if (defId == null || !itemDefinitions.TryGetValue(defId, out def))
                return null;
            return def;
        }

        HeroRecord FindHero(Profile p, string defId)
        {
            return p.Heroes.FirstOrDefault(h => h.DefId == defId);
        }

        void AddReagents(Profile p, int eachType)
        {
            foreach (var type in ReagentTypes)
            {
                int have;
                p.Reagents.TryGetValue(type, out have);
                p.Reagents[type] = Math.Max(0, have + eachType);
            }
        }

        void RegisterProfileHandlers()
        {
            On("UserProfile", "AddUserProfile", a =>
            {
                int userId = Int(a, "UserId");
                if (FindAccount(userId) == null)
                    throw new BackendError(ErrorNotFound);
                return ProfileToWire(EnsureProfile(userId));
            });
            On("UserProfile", "GetUserProfile", a => ProfileToWire(SessionProfile(a)));
            On("UserProfile", "GetReagents", a => ReagentsToWire(SessionProfile(a).Reagents));
            On("UserProfile", "GetHeroes", a => SessionProfile(a).Heroes.Select(h => (object)h.ToWire()).ToList());
            On("UserProfile", "GetUserProfiles", a =>
            {
                var result = new List<object>();
                foreach (var name in StrList(a, "Usernames"))
                {
                    var account = FindByName(name);
                    var p = account == null ? null : GetProfile(account.UserId);
                    if (p != null)
                        result.Add(ProfileDtoToWire(p));
                }
                return result;
            });
            On("UserProfile", "FindUserProfilesByUsernamePrefix", a =>
            {
                string prefix = Str(a, "Prefix") ?? "";
                int perPage = Math.Max(1, Int(a, "ItemsOnPage", 10));
                int page = Math.Max(1, Int(a, "Page", 1));
                var found = accounts.Where(acc => acc.Username != null && GetProfile(acc.UserId) != null &&
                                                  acc.Username.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(acc => acc.Username, StringComparer.OrdinalIgnoreCase).ToList();
                var d = new Dictionary<string, object>();
                d["TotalCount"] = found.Count;
                d["Page"] = page;
                d["ItemsOnPage"] = perPage;
                d["UserProfileDtos"] = found.Skip((page - 1) * perPage).Take(perPage)
                    .Select(acc => (object)ProfileDtoToWire(GetProfile(acc.UserId))).ToList();
                return d;
            });
            On("UserProfile", "UpdateHeroData", a =>
            {
                var p = SessionProfile(a);
                string defId = Str(a, "DefId");
                var hero = FindHero(p, defId);
                if (hero == null)
                {
                    hero = new HeroRecord { DefId = defId };
                    p.Heroes.Add(hero);
                }
                hero.Level = Math.Max(hero.Level, Int(a, "Level", hero.Level));
                hero.Exp = Math.Max(hero.Exp, Int(a, "Exp", hero.Exp));
                var points = Dict(a, "Proficiencies");
                if (points != null)
                {
                    foreach (var kv in points)
                        hero.ProficiencyPoints[kv.Key] = Convert.ToInt32(kv.Value);
                    // Proficiency points come one per level.
                    if (hero.ProficiencyPoints.Values.Sum() > hero.Level)
                        throw new BackendError("TOO_MANY_PROFICIENCY_POINTS");
                }
                return hero.ToWire();
            });
            // Development only (the game's debug console grants reagents with it): this server
            // is the one the released build talks to, and it refuses.
            On("UserProfile", "AddReagents", a =>
            {
                throw new BackendError("DEVELOPMENT_ONLY");
            });

            On("Inventory", "GetInventory", a => InventoryToWire(SessionProfile(a)));
            On("Inventory", "GetOverflowItems", a =>
                SessionProfile(a).Items.Where(i => i.IsInOverflow).Select(i => (object)i.ToWire()).ToList());
            On("Inventory", "SaveItemsPosition", a =>
            {
                var p = SessionProfile(a);
                var moves = Arg(a, "Items") as List<object> ?? new List<object>();
                // All moves are checked first; one bad place rejects the whole save. A move with
                // EquippedBy puts the item on that hero instead of a page.
                var planned = new List<KeyValuePair<ItemRecord, Dictionary<string, object>>>();
                foreach (Dictionary<string, object> move in moves.OfType<Dictionary<string, object>>())
                {
                    var item = p.Items.FirstOrDefault(i => i.Id == Int(move, "Id"));
                    if (item == null)
                        throw new BackendError(ErrorNotFound);
                    planned.Add(new KeyValuePair<ItemRecord, Dictionary<string, object>>(item, move));
                }
                var saved = planned.Select(m => new { m.Key, Old = new[] { m.Key.PageNo, m.Key.PosX, m.Key.PosY, m.Key.IsInOverflow ? 1 : 0 }, m.Key.EquippedBy }).ToList();
                foreach (var m in planned)
                {
                    m.Key.IsInOverflow = true; // lifted while the new places are checked
                    m.Key.EquippedBy = null;
                }
                bool ok = true;
                foreach (var m in planned)
                {
                    string hero = Str(m.Value, "EquippedBy");
                    var def = m.Key.Definition;
                    // A hero wears one item of each type, and no item made for another hero.
                    ok = string.IsNullOrEmpty(hero)
                        ? Fits(p, m.Key, Int(m.Value, "PageNo"), Int(m.Value, "PosX"), Int(m.Value, "PosY"), def.SizeX, def.SizeY)
                        : (string.IsNullOrEmpty(def.HeroDefId) || def.HeroDefId == hero) && !p.Items.Any(i => i.EquippedBy == hero && i.Definition.ItemType == def.ItemType);
                    if (!ok)
                        break;
                    m.Key.PageNo = Int(m.Value, "PageNo");
                    m.Key.PosX = Int(m.Value, "PosX");
                    m.Key.PosY = Int(m.Value, "PosY");
                    m.Key.IsInOverflow = false;
                    m.Key.EquippedBy = string.IsNullOrEmpty(hero) ? null : hero;
                }
                if (!ok)
                {
                    foreach (var s in saved)
                    {
                        s.Key.PageNo = s.Old[0];
                        s.Key.PosX = s.Old[1];
                        s.Key.PosY = s.Old[2];
                        s.Key.IsInOverflow = s.Old[3] == 1;
                        s.Key.EquippedBy = s.EquippedBy;
                    }
                    throw new BackendError("ITEMS_OVERLAP");
                }
                return InventoryToWire(p);
            });
            On("Inventory", "SalvageItem", a =>
            {
                var p = SessionProfile(a);
                var item = p.Items.FirstOrDefault(i => i.Id == Int(a, "ItemId"));
                if (item == null)
                    throw new BackendError(ErrorNotFound);
                p.Items.Remove(item);
                var granted = new Dictionary<string, int>();
                foreach (var type in ReagentTypes)
                    granted[type] = item.Definition.SalvageValue;
                AddReagents(p, item.Definition.SalvageValue);
                return ReagentsToWire(granted);
            });
        }
    }
}
