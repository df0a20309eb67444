using System;
using System.Collections.Generic;
using Assets._GUI.HUD.Shop;
using Assets._Inventory.New;
using Assets._Manager;
using Assets.game;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The in-game shop window. It opens while the local hero stands at a vendor of its team (the
    /// vendor's CustomerListener opens and closes the vendor's shop) and offers the vendor's items,
    /// a slot each; a click on a slot picks the item (HUDStats shows what it gives) and the buy
    /// button buys it with the hero's gold. LockCamera tells whether the camera is locked on the
    /// hero.
    /// </summary>
    public class HUDShop : HUDElement
    {
        public static bool LockCamera = true;

        public event Action onShowShow;

        /// <summary>
        /// The tutorial's mark on the buy button, its parent.
        /// </summary>
        public dfTextureSprite tutorialShopSupport;
        public dfButton buyButton;
        public dfPanel slotsPanel;
        public HUDShopSlot slotPrefab;

        private readonly List<HUDShopSlot> slots = new List<HUDShopSlot>();
        private VendorEntity vendor;
        private HUDShopSlot selectedSlot;

        protected override void Start()
        {
            base.Start();
            GameManager.instance.onGameStartEvent += ListenToVendors;
            Hide();
        }

        private void OnDestroy()
        {
            if (GameManager.instance)
                GameManager.instance.onGameStartEvent -= ListenToVendors;
        }

        public override void Show()
        {
            base.Show();

            if (onShowShow != null)
                onShowShow();
        }

        private void ListenToVendors()
        {
            foreach (VendorEntity shopVendor in FindObjectsOfType<VendorEntity>())
            {
                shopVendor.onShopOpen += Open;
                shopVendor.onShopClose += Close;
            }
        }

        /// <summary>
        /// Shows the vendor's items, one slot each, named after the item.
        /// </summary>
        public void Open(VendorEntity shopVendor)
        {
            vendor = shopVendor;
            selectedSlot = null;
            foreach (HUDShopSlot slot in slots)
                Destroy(slot.gameObject);
            slots.Clear();
            foreach (IItem item in shopVendor.Shop.AvilableItems)
            {
                HUDShopSlot slot = slotsPanel.AddPrefab(slotPrefab.gameObject).GetComponent<HUDShopSlot>();
                slot.name = item.Id.Value;
                slot.Item = item;
                slots.Add(slot);
            }
            Show();
        }

        private void Close(VendorEntity shopVendor)
        {
            if (vendor != shopVendor)
                return;
            vendor = null;
            Hide();
        }

        public void SelectSlot(HUDShopSlot slot)
        {
            selectedSlot = slot;
        }

        public void OnBuyClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (vendor != null && selectedSlot != null && selectedSlot.Item != null && PlayerManager.InputDispatcher != null)
                PlayerManager.InputDispatcher.BuyItem(vendor.Shop, selectedSlot.Item.Id);
        }
    }
}
