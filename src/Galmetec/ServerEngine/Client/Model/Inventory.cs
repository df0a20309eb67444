using System;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Service;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The player's inventory: pages of PageWidth x PageHeight cells holding items, and the
    /// overflow of items that did not fit. Downloads and saves go through the InventoryService on
    /// the current AsyncCallManager; equipment is blocked while one runs. OnUserItemsRecieve gives
    /// listeners the items and the overflow whenever the inventory is refreshed.
    /// </summary>
    public class Inventory
    {
        public const int PageWidth = 8;
        public const int PageHeight = 7;

        /// <summary>Items and overflow items, on the main thread, after each refresh.</summary>
        public static Action<List<Item>, List<Item>> OnUserItemsRecieve;

        readonly InventoryService service;

        public Inventory(InventoryService service)
        {
            this.service = service ?? new InventoryService();
            Items = new List<Item>();
            OverflowItems = new List<Item>();
            Pages = new List<ItemsPage>();
            PagesCount = 1;
        }

        public List<Item> Items { get; set; }

        public List<Item> OverflowItems { get; set; }

        public List<ItemsPage> Pages { get; private set; }

        public int PagesCount { get; set; }

        /// <summary>True once the inventory has been downloaded once.</summary>
        public bool IsInited { get; private set; }

        /// <summary>True while a download or save is on its way; items must not move then.</summary>
        public bool IsEquipmentBlocked { get; private set; }

        /// <summary>Set while blocked to save the item places as soon as the block ends.</summary>
        public bool SaveItemsPositionQueued { get; set; }

        public bool IsOverflowEmpty
        {
            get { return OverflowItems == null || OverflowItems.Count == 0; }
        }

        /// <summary>
        /// refreshNow gives listeners the local items at once; download also fetches the items
        /// from the server and gives them to listeners when they arrive.
        /// </summary>
        public void RefreshInventory(bool refreshNow, bool download = false)
        {
            if (refreshNow)
            {
                GeneratePages(Items);
                RaiseItemsReceived();
            }
            if (download)
            {
                IsEquipmentBlocked = true;
                AsyncCallManager.Run(delegate() { return service.GetInventory(); }, OnInventoryRecieve);
            }
        }

        void OnInventoryRecieve(object obj, AsyncTask task)
        {
            IsEquipmentBlocked = false;
            InventoryContent content = obj as InventoryContent;
            if (content != null)
            {
                Apply(content);
                IsInited = true;
                RaiseItemsReceived();
            }
            SaveIfQueued();
        }

        /// <summary>The server's inventory; each hero gets the items it wears there.</summary>
        internal void Apply(InventoryContent content)
        {
            PagesCount = Math.Max(1, content.PagesCount);
            Items = content.Items;
            OverflowItems = content.OverflowItems;
            GeneratePages(Items);
            foreach (Hero hero in Heroes)
            {
                List<Item> worn;
                hero.EquippedItems = content.EquippedItems.TryGetValue(hero.HeroDefId ?? "", out worn) ? worn : null;
            }
        }

        static IEnumerable<Hero> Heroes
        {
            get { return InitDataManager.instance != null ? InitDataManager.instance.OutGameHeroes : Enumerable.Empty<Hero>(); }
        }

        void RaiseItemsReceived()
        {
            Action<List<Item>, List<Item>> handler = OnUserItemsRecieve;
            if (handler != null)
                handler(Items, OverflowItems);
        }

        /// <summary>Sorts the items onto PagesCount pages by their PageNo.</summary>
        public void GeneratePages(List<Item> items)
        {
            Pages = new List<ItemsPage>();
            for (int i = 0; i < PagesCount; i++)
                Pages.Add(new ItemsPage(i));
            if (items == null)
                return;
            foreach (Item item in items)
            {
                if (item != null && item.PageNo >= 0 && item.PageNo < PagesCount)
                    Pages[item.PageNo].Items.Add(item);
            }
        }

        /// <summary>Rebuilds the pages from Items after items moved or were removed.</summary>
        public void RefreshGrids()
        {
            GeneratePages(Items);
        }

        /// <summary>One more page (bought); listeners get the items again.</summary>
        public void AddNewPage()
        {
            PagesCount++;
            RefreshInventory(true);
        }

        public void RemoveItem(Item item)
        {
            Items.RemoveAll(i => i == item || (item != null && i.Id == item.Id));
            OverflowItems.RemoveAll(i => i == item || (item != null && i.Id == item.Id));
            GeneratePages(Items);
        }

        /// <summary>True when an item of this size (in cells) fits somewhere on the pages.</summary>
        public bool CanPlaceItemInInventory(Vector2 size)
        {
            int sx = Math.Max(1, (int)size.x);
            int sy = Math.Max(1, (int)size.y);
            for (int page = 0; page < PagesCount; page++)
                for (int y = 0; y + sy <= PageHeight; y++)
                    for (int x = 0; x + sx <= PageWidth; x++)
                        if (IsFree(page, x, y, sx, sy))
                            return true;
            return false;
        }

        bool IsFree(int page, int x, int y, int sx, int sy)
        {
            foreach (Item other in Items)
            {
                if (other == null || other.ItemType == EquipmentItemType.None || other.IsInOverflow || other.PageNo != page)
                    continue;
                if (x < other.PosX + other.SizeX && other.PosX < x + sx && y < other.PosY + other.SizeY && other.PosY < y + sy)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the places of all items on the pages and the items the heroes wear. While
        /// blocked, the save is only queued. The server's answer replaces the local items.
        /// </summary>
        public void SaveItemsPosition()
        {
            if (IsEquipmentBlocked)
            {
                SaveItemsPositionQueued = true;
                return;
            }
            SaveItemsPositionQueued = false;
            IsEquipmentBlocked = true;
            List<Item> toSave = Items.Where(i => i != null && !i.IsInOverflow && i.ItemType != EquipmentItemType.None).ToList();
            List<Hero> heroes = Heroes.ToList();
            AsyncCallManager.Run(delegate() { return service.SaveItemsPosition(toSave, heroes); }, OnSaveItemsPosition);
        }

        void OnSaveItemsPosition(object obj, AsyncTask task)
        {
            IsEquipmentBlocked = false;
            InventoryContent content = obj as InventoryContent;
            if (content != null)
            {
                Apply(content);
                RaiseItemsReceived();
            }
            else
            {
                // A refused save: the server's places are fetched again.
                RefreshInventory(false, true);
            }
            SaveIfQueued();
        }

        void SaveIfQueued()
        {
            if (SaveItemsPositionQueued && !IsEquipmentBlocked)
                SaveItemsPosition();
        }
    }
}
