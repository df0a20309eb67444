using System;
using Assets._Common;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Galmetec.ServerEngine.Client.Model;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

namespace Assets._OutGame
{
    /// <summary>
    /// An equipment item kind as listed in the init data: whose it is, what it looks like and the
    /// stats it gives. Items the player owns are the server's Items, linked by DefId.
    /// </summary>
    [Serializable]
    public class EquipmentItem : IOutGameShopItem
    {
        public string DefId { get; set; }
        public string ItemName { get; set; }
        public EquipmentItemType ItemType { get; set; }
        public EquipmentItemProficiencyTier ProficiencyTier { get; set; }
        public EquipmentItemWeight ItemWeight { get; set; }

        /// <summary>
        /// The hero the item is for; empty for items every hero can use.
        /// </summary>
        public string HeroDefId { get; set; }

        /// <summary>
        /// The value a hero's params take for this armor or weapon.
        /// </summary>
        public string HeroParam { get; set; }

        /// <summary>
        /// The in-game item a bomb or potion gives.
        /// </summary>
        public string InGameItemId { get; set; }

        public string SkinName { get; set; }
        public string SwapSkinName { get; set; }

        public string Description { get; set; }

        [JsonIgnore]
        public string LocalizedDescription { get; set; }

        public Statistics Statistics { get; set; }

        public int SizeX { get; set; }
        public int SizeY { get; set; }

        public EquipmentItem()
        {
            SizeX = 1;
            SizeY = 1;
            ItemWeight = EquipmentItemWeight.None;
        }

        /// <summary>
        /// Size in inventory cells.
        /// </summary>
        [JsonIgnore]
        public Vector2 Size
        {
            get { return new Vector2(SizeX, SizeY); }
        }

        /// <summary>
        /// The icon named by DefId, from TextureManager.
        /// </summary>
        [JsonIgnore]
        public Texture2D Texture
        {
            get { return TextureManager.instance != null ? TextureManager.instance.GetTexture(DefId) : null; }
        }

        public string GetProductDefID()
        {
            return DefId;
        }

        public string GetProductName()
        {
            return ItemName;
        }

        public string GetProductDescription()
        {
            return !string.IsNullOrEmpty(LocalizedDescription) ? LocalizedDescription : Description;
        }

        public EquipmentItemProficiencyTier GetProficiencyTier()
        {
            return ProficiencyTier;
        }

        public Vector2 GetItemSize()
        {
            return Size;
        }

        public Texture2D GetTexture()
        {
            return Texture;
        }

        /// <summary>
        /// The skin the preview loads for this armor or weapon.
        /// </summary>
        public string GetAssetName()
        {
            return SkinName;
        }

        public string GetHeroDefId()
        {
            return HeroDefId;
        }
    }
}
