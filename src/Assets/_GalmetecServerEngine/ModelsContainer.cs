/*
 * Holds the deserialized init data as one object: skill data, init values for heroes, buildings,
 * commanders, towers, minions, monsters, spawns and activators, in-game settings, HUD presets, and
 * the in-game and out-game item, hero and modifier lists. XMLDataParser fills it from JSON and
 * stores it in InitDataManager.ModelsContainer.
 */
using System;
using System.Collections.Generic;
using Assets._Inventory.New;
using Assets._Manager;
using Assets._OutGame;

namespace Assets._GalmetecServerEngine
{
    /// <summary>
    /// All init data in one object, as the init data file holds it. Lists the file leaves out stay
    /// null.
    /// </summary>
    [Serializable]
    public class ModelsContainer
    {
        public List<SkillData> SkillsData { get; set; }
        public List<HeroInitValues> HeroesInitValues { get; set; }
        public EntityInitValues BaseBuildingValues { get; set; }
        /// <summary>
        /// The east and west commanders each have their own values.
        /// </summary>
        public MoveAttackerInitValues CommanderEastValues { get; set; }
        public MoveAttackerInitValues CommanderWestValues { get; set; }
        public AttackerInitValues HealingTowerValues { get; set; }
        public AttackerInitValues ConquestPointValues { get; set; }
        /// <summary>
        /// Towers come as a list, while the siege has a single value.
        /// </summary>
        public List<AttackerInitValues> TowersValues { get; set; }
        public AttackerInitValues SiegeValues { get; set; }
        public EntityInitValues VendorValues { get; set; }
        public EntityInitValues ChestValues { get; set; }
        /// <summary>
        /// Ranged and melee minions have separate values of the same type.
        /// </summary>
        public MoveAttackerInitValues MinionRangeValues { get; set; }
        public MoveAttackerInitValues MinionMeleeValues { get; set; }
        public List<SpawnInitValues> SpawnsValues { get; set; }
        public List<MonsterInitValues> MonstersValues { get; set; }
        public List<AttackerInitValues> EntityActivatorsValues { get; set; }
        public List<InGameSettings> InGameSettings { get; set; }
        public List<HUDPreset> HUDPresets { get; set; }
        /// <summary>
        /// These are the match items, separate from the equipment items in OutGameItems.
        /// </summary>
        public List<Item> InGameItems { get; set; }
        public List<EquipmentItem> OutGameItems { get; set; }
        public List<Hero> OutGameHeroes { get; set; }
        public List<EquipmentItemModifier> OutGameEquipmentItemModifiers { get; set; }
    }
}
