/*
 * Holds the signed-in player's profile and keeps it current. Each Refresh method starts a new
 * UserProfileService call through AsyncCallManager.Run. The matching callback swaps in the new
 * data and raises the static events, which all listeners share across every profile instance. A
 * full refresh copies fields with CopyFrom but keeps the existing Inventory object, which is
 * loaded separately. FromWire builds profiles from server dictionaries and is also the reader
 * behind ProfileArchive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Communication;
using Galmetec.ServerEngine.Client.Service;
using Galmetec.ServerEngine.Client.Threading;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The player's profile: account level, reagents, heroes, inventory, match totals and skill
    /// ratings. Refresh* fetch a part again through the services on the current AsyncCallManager
    /// and raise OnReagentsChange / OnHeroesRecieve on the main thread when it arrives.
    /// </summary>
    public class UserProfile
    {
        /// <summary>The reagent value shown in the header (the floored average) after a change.</summary>
        public static event Action<int> OnReagentsChange;

        /// <summary>The heroes after they were downloaded again.</summary>
        public static event Action<List<HeroUserData>> OnHeroesRecieve;

        /// <summary>
        /// The defaults give a level-1 account with no reagents or heroes, zeroed totals and an
        /// empty inventory with its own InventoryService. FromWire starts from these too.
        /// </summary>
        public UserProfile()
        {
            AccountLevel = 1;
            Reagents = new List<Reagent>();
            Characters = new List<HeroUserData>();
            OverallMatchStatistics = new OverallMatchStatistics();
            Inventory = new Inventory(new InventoryService());
        }

        public int UserId { get; set; }

        public string Username { get; set; }

        public int AccountLevel { get; set; }

        public int AccountExp { get; set; }

        public List<Reagent> Reagents { get; set; }

        public List<HeroUserData> Characters { get; set; }

        public Inventory Inventory { get; set; }

        public OverallMatchStatistics OverallMatchStatistics { get; set; }

        public int SkillRating_RankedSolo { get; set; }

        public int SkillRating_RankedTeam { get; set; }

        public int SkillRating_NonRankedSolo { get; set; }

        public int SkillRating_NonRankedTeam { get; set; }

        /// <summary>The floored average over the reagent kinds, 0 when there are none.</summary>
        public int ReagentsValue
        {
            get
            {
                if (Reagents == null || Reagents.Count == 0)
                    return 0;
                // The sum is a float so the division is not integer division. For example, Air 10,
                // Fire 5 and Water 4 give 19 / 3 = 6.33, floored to 6.
                float sum = 0;
                foreach (Reagent r in Reagents)
                    sum += r.Quantity;
                return (int)Math.Floor(sum / Reagents.Count);
            }
        }

        /// <summary>True when the player owns and has unlocked the hero.</summary>
        public bool OwnsHero(string heroDefId)
        {
            // A hero that is present but locked does not count as owned.
            return Characters != null && Characters.Any(h => h.DefId == heroDefId && h.IsUnlocked);
        }

        /// <summary>True when an item of this kind is in the inventory, its overflow or on a hero.</summary>
        public bool IsItemInUserProfile(string itemDefId)
        {
            if (Inventory == null)
                return false;
            // Equipped items are looked up on InitDataManager.instance.OutGameHeroes, not on
            // Characters. A null Inventory returns false before that check runs.
            return (Inventory.Items != null && Inventory.Items.Any(i => i.DefId == itemDefId))
                || (Inventory.OverflowItems != null && Inventory.OverflowItems.Any(i => i.DefId == itemDefId))
                || InitDataManager.instance.OutGameHeroes.Any(h => h.EquippedItems.Any(i => i.DefId == itemDefId));
        }

        /// <summary>Adds reagents (spoils, salvage) to the kinds held, adding missing kinds.</summary>
        public void SumReagents(List<Reagent> reagents)
        {
            if (reagents == null)
                return;
            foreach (Reagent add in reagents)
            {
                // Reagents must not be null here, or FirstOrDefault throws. Held Fire 5 plus Fire
                // 3 and Spirit 2 gives Fire 8 and a new Spirit 2 entry. A kind repeated in the
                // input adds onto the same entry.
                Reagent held = Reagents.FirstOrDefault(r => r.ReagentType == add.ReagentType);
                if (held != null)
                    held.Quantity += add.Quantity;
                else
                    Reagents.Add(new Reagent { ReagentType = add.ReagentType, Quantity = add.Quantity });
            }
            // The event fires once after all additions, even for an empty list.
            RaiseReagentsChange();
        }

        public void RefreshReagents()
        {
            UserProfileService service = new UserProfileService();
            // Each refresh makes its own service, and the callback replaces the list rather than
            // merging into it.
            AsyncCallManager.Run(delegate() { return service.GetReagents(); }, OnReagentsRecieve);
        }

        void OnReagentsRecieve(object obj, AsyncTask task)
        {
            List<Reagent> reagents = obj as List<Reagent>;
            // Any result that is not a reagent list, null included, keeps the old reagents and
            // raises no event.
            if (reagents == null)
                return;
            Reagents = reagents;
            RaiseReagentsChange();
        }

        public void RefreshHeroes()
        {
            UserProfileService service = new UserProfileService();
            AsyncCallManager.Run(delegate() { return service.GetHeroes(); }, OnHeroesDownloaded);
        }

        void OnHeroesDownloaded(object obj, AsyncTask task)
        {
            List<HeroUserData> heroes = obj as List<HeroUserData>;
            if (heroes == null)
                return;
            Characters = heroes;
            // The handler is copied to a local, so an unsubscribe between the check and the call
            // cannot leave it null.
            Action<List<HeroUserData>> handler = OnHeroesRecieve;
            if (handler != null)
                handler(heroes);
        }

        /// <summary>Fetches the whole profile (not the inventory) and copies it into this one.</summary>
        public void RefreshProfile()
        {
            UserProfileService service = new UserProfileService();
            // The id is captured now, so the request uses it even if UserId changes before the
            // call runs.
            int userId = UserId;
            AsyncCallManager.Run(delegate() { return service.GetUserProfile(userId); }, OnProfileRecieve);
        }

        /// <summary>As RefreshProfile(); withInventory also downloads the inventory again.</summary>
        public void RefreshProfile(bool withInventory)
        {
            RefreshProfile();
            // The inventory refresh starts on its own beside the profile call; this code does not
            // fix which of the two arrives first.
            if (withInventory && Inventory != null)
                Inventory.RefreshInventory(false, true);
        }

        void OnProfileRecieve(object obj, AsyncTask task)
        {
            UserProfile fresh = obj as UserProfile;
            if (fresh == null)
                return;
            // After copying, both events fire: first the reagent value, then the new heroes list.
            CopyFrom(fresh);
            RaiseReagentsChange();
            Action<List<HeroUserData>> handler = OnHeroesRecieve;
            if (handler != null)
                handler(Characters);
        }

        /// <summary>
        /// Lists and statistics are taken by reference, so this profile shares them with the
        /// source. Inventory is not copied, so the current inventory and its items stay.
        /// </summary>
        internal void CopyFrom(UserProfile other)
        {
            UserId = other.UserId;
            Username = other.Username;
            AccountLevel = other.AccountLevel;
            AccountExp = other.AccountExp;
            Reagents = other.Reagents;
            Characters = other.Characters;
            OverallMatchStatistics = other.OverallMatchStatistics;
            SkillRating_RankedSolo = other.SkillRating_RankedSolo;
            SkillRating_RankedTeam = other.SkillRating_RankedTeam;
            SkillRating_NonRankedSolo = other.SkillRating_NonRankedSolo;
            SkillRating_NonRankedTeam = other.SkillRating_NonRankedTeam;
        }

        void RaiseReagentsChange()
        {
            Action<int> handler = OnReagentsChange;
            if (handler != null)
                handler(ReagentsValue);
        }

        internal static UserProfile FromWire(Dictionary<string, object> d)
        {
            if (d == null)
                return null;
            UserProfile p = new UserProfile();
            p.UserId = Wire.GetInt(d, "UserId");
            p.Username = Wire.GetString(d, "Username");
            p.AccountLevel = Wire.GetInt(d, "AccountLevel");
            p.AccountExp = Wire.GetInt(d, "AccountExp");
            p.Reagents = Reagent.ListFromWire(Wire.Get(d, "Reagents"));
            p.Characters = HeroUserData.ListFromWire(Wire.Get(d, "Characters"));
            p.OverallMatchStatistics = OverallMatchStatistics.FromWire(Wire.GetDict(d, "OverallMatchStatistics"));
            p.SkillRating_RankedSolo = Wire.GetInt(d, "SkillRating_RankedSolo");
            p.SkillRating_RankedTeam = Wire.GetInt(d, "SkillRating_RankedTeam");
            p.SkillRating_NonRankedSolo = Wire.GetInt(d, "SkillRating_NonRankedSolo");
            p.SkillRating_NonRankedTeam = Wire.GetInt(d, "SkillRating_NonRankedTeam");
            // Pages are kept at 1 or more, so a sent 0 or below becomes 1. The count goes onto the
            // Inventory that the constructor built.
            p.Inventory.PagesCount = System.Math.Max(1, Wire.GetInt(d, "PagesCount"));
            return p;
        }
    }
}
