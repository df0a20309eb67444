/*
 * Builds a match reward from the server's plain answer dictionary, turning the spoils, plunder and
 * chest into model objects through Wire and the reagent and item readers.
 */
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// What a player got from a match: experience, reagents (spoils of war), an item (plunder)
    /// and the mysterious chest. The server has already added them to the profile.
    /// </summary>
    public class Reward
    {
        public Reward()
        {
            SpoilsOfWar = new List<Reagent>();
            // An answer without MysteriousChestRolled keeps this empty chest, so IsRolled reads
            // false instead of the chest being null.
            MysteriousChestRolled = new MysteriousChest();
        }

        public int MatchId { get; set; }

        public int Experience { get; set; }

        public List<Reagent> SpoilsOfWar { get; set; }

        public Item Plunder { get; set; }

        public MysteriousChest MysteriousChestRolled { get; set; }

        internal static Reward FromWire(Dictionary<string, object> d)
        {
            // A null answer gives a null reward, not an empty one.
            if (d == null)
                return null;
            Reward r = new Reward();
            r.MatchId = Wire.GetInt(d, "MatchId");
            r.Experience = Wire.GetInt(d, "Experience");
            r.SpoilsOfWar = Reagent.ListFromWire(Wire.Get(d, "SpoilsOfWar"));
            // Item.FromWire returns null for a null dictionary, so Plunder can be null and readers
            // must check it.
            r.Plunder = Item.FromWire(Wire.GetDict(d, "Plunder"));
            Dictionary<string, object> chest = Wire.GetDict(d, "MysteriousChestRolled");
            if (chest != null)
            {
                r.MysteriousChestRolled.IsRolled = Wire.GetBool(chest, "IsRolled");
                r.MysteriousChestRolled.InventoryExpanderRolled = Wire.GetBool(chest, "InventoryExpanderRolled");
                r.MysteriousChestRolled.ItemRolled = Item.FromWire(Wire.GetDict(chest, "ItemRolled"));
            }
            return r;
        }
    }
}
