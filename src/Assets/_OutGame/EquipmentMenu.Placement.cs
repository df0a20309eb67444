using System.Linq;
using UnityEngine;

using Galmetec.ServerEngine.Client.Model;
namespace Assets._OutGame {
    public partial class EquipmentMenu {
        /// <summary>
        /// Checks whether the item can lie on the visible inventory page in the cells under its
        /// control (or, with autoIntersects, in the cell forcedPosition names: x column, y row,
        /// z page). On success the item gets that page and cell, an overflow item joins the
        /// inventory's items, and the out values are the grid slot, the control position
        /// (cell times cell size, y downward) and the page.
        /// </summary>
        private bool CanPlaceItemInTheInventory(dfControl Control, Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace, bool autoIntersects = false, Vector3 forcedPosition = default(Vector3)) {
            slotToPlace = null;
            positionToPlace = Vector3.zero;
            pageToPlace = 0;
            if (inventory == null || gridList == null || GridsControls == null) {
                return false;
            }
            int page;
            Vector2 cell;
            if (autoIntersects) {
                page = (int)forcedPosition.z;
                cell = new Vector2(forcedPosition.x, forcedPosition.y);
            } else {
                // Only the visible page can take a dropped item; the overflow page takes none.
                page = currentPage;
                if (page < 0 || page >= GridsControls.Count) {
                    return false;
                }
                Rect pageRect = GridsControls[page].GetScreenRect();
                Rect itemRect = Control.GetScreenRect();
                if (!itemRect.Intersects(pageRect) || baseWidth == 0 || baseHeight == 0) {
                    return false;
                }
                // The nearest cell to the control's top-left corner.
                cell = new Vector2(Mathf.FloorToInt((itemRect.x - pageRect.x) / baseWidth + 0.5f), Mathf.FloorToInt((itemRect.y - pageRect.y) / baseHeight + 0.5f));
            }
            if (page < 0 || page >= inventory.PagesCount || !CanFitItem(page, size, cell)) {
                return false;
            }
            PlaceItemInCell(item, page, cell, out slotToPlace, out positionToPlace);
            pageToPlace = page;
            return true;
        }

        /// <summary>
        /// Checks whether the item's control lies over a page ribbon and that page has room for
        /// the item. On success the item gets the first free cell of that page (row by row) and
        /// the out values are set as in CanPlaceItemInTheInventory.
        /// </summary>
        private bool CanPlaceItemThroughRibbon(dfControl Control, Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace) {
            slotToPlace = null;
            positionToPlace = Vector3.zero;
            pageToPlace = 0;
            if (inventory == null || gridList == null || RibbonsContainer == null) {
                return false;
            }
            Rect itemRect = Control.GetScreenRect();
            for (int page = 0; page < RibbonsContainer.Controls.Count && page < inventory.PagesCount; page++) {
                if (!itemRect.Intersects(RibbonsContainer.Controls[page].GetScreenRect())) {
                    continue;
                }
                for (int y = 0; y < InventorySlotsVertical; y++) {
                    for (int x = 0; x < InventorySlotsHorizontal; x++) {
                        Vector2 cell = new Vector2(x, y);
                        if (CanFitItem(page, size, cell)) {
                            PlaceItemInCell(item, page, cell, out slotToPlace, out positionToPlace);
                            pageToPlace = page;
                            return true;
                        }
                    }
                }
                return false;
            }
            return false;
        }

        private void PlaceItemInCell(Item item, int page, Vector2 cell, out EquipmentSlot slotToPlace, out Vector3 positionToPlace) {
            slotToPlace = Slots.FirstOrDefault(s => s.ItemType == EquipmentItemType.None);
            positionToPlace = new Vector3(cell.x * baseWidth, -cell.y * baseHeight, 0);
            if (item.IsInOverflow) {
                inventory.OverflowItems.Remove(item);
                item.IsInOverflow = false;
                if (!inventory.Items.Contains(item)) {
                    inventory.Items.Add(item);
                }
            }
            item.PageNo = page;
            item.Position = cell;
            inventory.RefreshGrids();
        }
    }
}
