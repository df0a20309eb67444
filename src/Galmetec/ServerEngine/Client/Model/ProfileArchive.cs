/*
 * Writes the profile, the inventory and the hero rotation as three separate JSON texts and reads
 * them back. Each writer uses the same keys the readers look up, and the profile is read back
 * through UserProfile.FromWire, so a key must change on both sides together. The profile text
 * holds no items; the inventory is saved and restored on its own through InventoryToJson and
 * LoadInventory. Every reader goes through Read, which turns empty or bad text into null.
 */
using System;
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;
using Galmetec.ServerEngine.Client.JsonFx;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// Turns the profile, the inventory and the hero rotation into JSON text and back, in the
    /// server's own answer format, so the game can keep them on the device for offline play.
    /// Reading text that is empty or not readable gives null.
    /// </summary>
    public static class ProfileArchive
    {
        public static string ProfileToJson(UserProfile profile)
        {
            if (profile == null)
                return null;
            // Reagent kinds are written by name because Reagent.ListFromWire parses them back with
            // Enum.Parse. A saved name that is no longer in ReagentType makes reading throw.
            List<object> reagents = new List<object>();
            if (profile.Reagents != null)
                foreach (Reagent r in profile.Reagents)
                    reagents.Add(Wire.Args("ReagentType", r.ReagentType.ToString(), "Quantity", r.Quantity));
            List<object> heroes = new List<object>();
            if (profile.Characters != null)
                foreach (HeroUserData hero in profile.Characters)
                    heroes.Add(HeroToWire(hero));
            // Missing statistics are written as zeros, so the reader always finds the key.
            OverallMatchStatistics stats = profile.OverallMatchStatistics ?? new OverallMatchStatistics();
            // PagesCount falls back to 1 when there is no inventory; the reader also raises
            // anything below 1 to 1.
            Dictionary<string, object> d = Wire.Args(
                "UserId", profile.UserId,
                "Username", profile.Username,
                "AccountLevel", profile.AccountLevel,
                "AccountExp", profile.AccountExp,
                "Reagents", reagents,
                "Characters", heroes,
                "OverallMatchStatistics", Wire.Args("TotalKills", stats.TotalKills, "TotalDeaths", stats.TotalDeaths,
                    "TotalWins", stats.TotalWins, "TotalMatches", stats.TotalMatches),
                "SkillRating_RankedSolo", profile.SkillRating_RankedSolo,
                "SkillRating_RankedTeam", profile.SkillRating_RankedTeam,
                "SkillRating_NonRankedSolo", profile.SkillRating_NonRankedSolo,
                "SkillRating_NonRankedTeam", profile.SkillRating_NonRankedTeam,
                "PagesCount", profile.Inventory != null ? profile.Inventory.PagesCount : 1);
            return JsonWriter.Serialize(d);
        }

        public static UserProfile ProfileFromJson(string json)
        {
            // Read gives null for empty or unreadable text, and FromWire turns null into a null
            // profile.
            return UserProfile.FromWire(Read(json));
        }

        public static string InventoryToJson(Inventory inventory)
        {
            if (inventory == null)
                return null;
            return JsonWriter.Serialize(Wire.Args(
                "PagesCount", inventory.PagesCount,
                "Items", ItemsToWire(inventory.Items),
                "OverflowItems", ItemsToWire(inventory.OverflowItems)));
        }

        /// <summary>Puts the saved items into the inventory; false when the text holds none.</summary>
        public static bool LoadInventory(Inventory inventory, string json)
        {
            // A null inventory or content that did not come through returns false and leaves the
            // inventory as it was.
            InventoryContent content = InventoryContent.FromWire(Read(json));
            if (inventory == null || content == null)
                return false;
            inventory.Apply(content);
            return true;
        }

        public static string RotationToJson(HeroRotation rotation)
        {
            if (rotation == null)
                return null;
            return JsonWriter.Serialize(Wire.Args("Characters", Wire.ToList(rotation.Characters)));
        }

        public static HeroRotation RotationFromJson(string json)
        {
            Dictionary<string, object> d = Read(json);
            if (d == null)
                return null;
            HeroRotation rotation = new HeroRotation();
            // Only the names list is restored, and the new rotation is returned, not stored in
            // CharacterRotationService.CurrentRotation.
            rotation.Characters = Wire.StringList(Wire.Get(d, "Characters"));
            return rotation;
        }

        static Dictionary<string, object> HeroToWire(HeroUserData hero)
        {
            // A null hero in the list throws here, because its fields are read directly.
            List<object> proficiencies = new List<object>();
            if (hero.Proficiencies != null)
                foreach (Proficiency p in hero.Proficiencies)
                    proficiencies.Add(Wire.Args("Type", p.Type, "Points", p.Points));
            return Wire.Args("DefId", hero.DefId, "IsUnlocked", hero.IsUnlocked, "Level", hero.Level, "Exp", hero.Exp,
                "Proficiencies", proficiencies);
        }

        static List<object> ItemsToWire(List<Item> items)
        {
            List<object> list = new List<object>();
            if (items == null)
                return list;
            foreach (Item item in items)
            {
                // Null entries are dropped, and a null list gives an empty array, so the item
                // array itself holds no null entries.
                if (item == null)
                    continue;
                // Enum fields go out by name, except ProficiencyTier, which goes out as its
                // number.
                list.Add(Wire.Args(
                    "Id", item.Id,
                    "DefId", item.DefId,
                    "ItemName", item.ItemName,
                    "ItemType", item.ItemType.ToString(),
                    "ProficiencyTier", (int)item.ProficiencyTier,
                    "HeroDefId", item.HeroDefId,
                    "SkinName", item.SkinName,
                    "SkillId", item.SkillId,
                    "PrefixName", Wire.ToList(item.PrefixName),
                    "SuffixName", item.SuffixName,
                    "SuffixType", item.SuffixType.ToString(),
                    "IsRandom", item.IsRandom,
                    "SizeX", item.SizeX,
                    "SizeY", item.SizeY,
                    "PageNo", item.PageNo,
                    "PosX", item.PosX,
                    "PosY", item.PosY,
                    "IsInOverflow", item.IsInOverflow));
            }
            return list;
        }

        static Dictionary<string, object> Read(string json)
        {
            // Null or empty text returns null before any parsing.
            if (string.IsNullOrEmpty(json))
                return null;
            // Only FormatException is caught; any other exception from the reader still reaches
            // the caller.
            try
            {
                // Valid JSON whose top level is not an object, such as an array, also gives null
                // through the cast.
                return JsonReader.Deserialize(json) as Dictionary<string, object>;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
