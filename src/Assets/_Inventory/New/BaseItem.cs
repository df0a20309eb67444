using System;
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Shop;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

namespace Assets._Inventory.New
{
    /// <summary>
    /// What every in-game item has, as listed in the init data: its id, texts, icon, stats, kind
    /// and shop place.
    /// </summary>
    [Serializable]
    public abstract class BaseItem : IBaseItem
    {
        public Id Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconName { get; set; }
        public Statistics Statistics { get; set; }
        public ItemType ItemType { get; set; }
        public ItemTier ItemTier { get; set; }
        public ShopCategory ShopCategory { get; set; }
        public bool Stackable { get; set; }
        public List<Id> PassiveSkillsIds { get; set; }

        [NonSerialized]
        private Texture2D icon;

        /// <summary>
        /// The icon named by IconName, from TextureManager, taken once.
        /// </summary>
        [JsonIgnore]
        public Texture2D Icon
        {
            get
            {
                if (icon == null && TextureManager.instance != null)
                    icon = TextureManager.instance.GetTexture(IconName);
                return icon;
            }
        }

        public virtual void Initialize(IAttackerControllable buyer)
        {
        }

        public virtual void Terminate()
        {
        }

        /// <summary>
        /// A copy sharing the data lists and stats with this item.
        /// </summary>
        public IBaseItem ShallowCopy()
        {
            return CopyItem();
        }

        protected virtual BaseItem CopyItem()
        {
            return (BaseItem)MemberwiseClone();
        }

        public override string ToString()
        {
            return Id != null ? Id.ToString() : string.Empty;
        }
    }
}
