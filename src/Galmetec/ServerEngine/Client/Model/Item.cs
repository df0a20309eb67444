using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Common;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Communication;
using UnityEngine;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// An equipment item the player owns: its kind, size in inventory cells and place (page and
    /// cell, or the overflow when it did not fit).
    /// </summary>
    public class Item
    {
        public Item()
        {
            PrefixName = new List<string>();
            SizeX = 1;
            SizeY = 1;
        }

        /// <summary>The server's id of this one item.</summary>
        public int Id { get; set; }

        /// <summary>The item kind's id in the init data.</summary>
        public string DefId { get; set; }

        public string ItemName { get; set; }

        public EquipmentItemType ItemType { get; set; }

        public EquipmentItemProficiencyTier ProficiencyTier { get; set; }

        /// <summary>The hero the item is made for; empty for any hero.</summary>
        public string HeroDefId { get; set; }

        public string SkinName { get; set; }

        /// <summary>The value a hero's params take for this armor or weapon.</summary>
        public string HeroParam { get; set; }

        public string SkillId { get; set; }

        public List<string> PrefixName { get; set; }

        public string SuffixName { get; set; }

        public SuffixType SuffixType { get; set; }

        public bool IsRandom { get; set; }

        public int SizeX { get; set; }

        public int SizeY { get; set; }

        public int PageNo { get; set; }

        public int PosX { get; set; }

        public int PosY { get; set; }

        public bool IsInOverflow { get; set; }

        /// <summary>Width and height in cells.</summary>
        public Vector2 Size
        {
            get { return new Vector2(SizeX, SizeY); }
        }

        /// <summary>The name of ItemType.</summary>
        public string Type
        {
            get { return ItemType.ToString(); }
        }

        /// <summary>The item kind in the init data (OutGameInventoryItems) with this DefId; null when none.</summary>
        public EquipmentItem Definition
        {
            get
            {
                InitDataManager data = InitDataManager.instance;
                if (data == null || data.OutGameInventoryItems == null)
                    return null;
                return data.OutGameInventoryItems.FirstOrDefault(e => e.DefId == DefId);
            }
        }

        /// <summary>The icon named by DefId, from TextureManager.</summary>
        public Texture2D Texture
        {
            get { return TextureManager.instance != null ? TextureManager.instance.GetTexture(DefId) : null; }
        }

        /// <summary>The stats of the item kind; empty when the kind is unknown.</summary>
        public Statistics Statistics
        {
            get
            {
                EquipmentItem definition = Definition;
                return definition != null && definition.Statistics != null ? definition.Statistics : new Statistics();
            }
        }

        /// <summary>The weight class of the item kind; None when the kind is unknown.</summary>
        public EquipmentItemWeight ItemWeight
        {
            get
            {
                EquipmentItem definition = Definition;
                return definition != null ? definition.ItemWeight : EquipmentItemWeight.None;
            }
        }

        /// <summary>The localized description of the item kind (the key when not localized); null when the kind is unknown.</summary>
        public string Description
        {
            get
            {
                EquipmentItem definition = Definition;
                if (definition == null)
                    return null;
                return !string.IsNullOrEmpty(definition.LocalizedDescription) ? definition.LocalizedDescription : definition.Description;
            }
        }

        /// <summary>The cell of the top-left corner; the same cell as PosX, PosY.</summary>
        public Vector2 Position
        {
            get { return new Vector2(PosX, PosY); }
            set
            {
                PosX = (int)value.x;
                PosY = (int)value.y;
            }
        }

        internal static Item FromWire(Dictionary<string, object> d)
        {
            if (d == null)
                return null;
            Item item = new Item();
            item.Id = Wire.GetInt(d, "Id");
            item.DefId = Wire.GetString(d, "DefId");
            item.ItemName = Wire.GetString(d, "ItemName");
            item.ItemType = ParseEnum(Wire.GetString(d, "ItemType"), EquipmentItemType.None);
            item.ProficiencyTier = (EquipmentItemProficiencyTier)Wire.GetInt(d, "ProficiencyTier");
            item.HeroDefId = Wire.GetString(d, "HeroDefId");
            item.SkinName = Wire.GetString(d, "SkinName");
            item.HeroParam = Wire.GetString(d, "HeroParam");
            item.SkillId = Wire.GetString(d, "SkillId");
            if (Wire.Get(d, "PrefixName") != null)
                item.PrefixName = Wire.StringList(Wire.Get(d, "PrefixName"));
            item.SuffixName = Wire.GetString(d, "SuffixName");
            item.SuffixType = ParseEnum(Wire.GetString(d, "SuffixType"), SuffixType.None);
            item.IsRandom = Wire.GetBool(d, "IsRandom");
            item.SizeX = Math.Max(1, Wire.GetInt(d, "SizeX"));
            item.SizeY = Math.Max(1, Wire.GetInt(d, "SizeY"));
            item.PageNo = Wire.GetInt(d, "PageNo");
            item.PosX = Wire.GetInt(d, "PosX");
            item.PosY = Wire.GetInt(d, "PosY");
            item.IsInOverflow = Wire.GetBool(d, "IsInOverflow");
            return item;
        }

        internal static List<Item> ListFromWire(object value)
        {
            List<Item> list = new List<Item>();
            foreach (Dictionary<string, object> d in Wire.DictList(value))
                list.Add(FromWire(d));
            return list;
        }

        static T ParseEnum<T>(string name, T fallback) where T : struct
        {
            T value;
            if (name != null && Enum.TryParse(name, out value))
                return value;
            return fallback;
        }
    }
}
