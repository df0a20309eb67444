using System.Collections.Generic;
using _GUI._Daikon.Item;
using Assets._Common;
using Assets._Controllable.BasicEntity;
using Assets._Inventory.New;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The consumable buttons of the selected hero: button i shows consumable slot i (item icon,
    /// count and the cooldown of its item kind). The static instance is set in Awake and cleared
    /// on destroy.
    /// </summary>
    public class HUDConsumables : HUDElement
    {
        public static HUDConsumables instance;

        public List<HUDPlayerEquipmentItem> consumablesList = new List<HUDPlayerEquipmentItem>();

        private IHeroControllable selectedHero;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
            for (int i = 0; i < consumablesList.Count; i++)
            {
                consumablesList[i].Slot = i;
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        public IHeroControllable SelectedHero
        {
            get { return selectedHero; }
        }

        public void SelectHero(IHeroControllable hero)
        {
            selectedHero = hero;
            for (int i = 0; i < consumablesList.Count; i++)
            {
                consumablesList[i].ButtonActivated = false;
            }
            Refresh();
        }

        /// <summary>
        /// Marks every button whose slot holds an item of this kind as sent for use.
        /// </summary>
        public void ActivateButtonsWithItem(ItemSlot slot, Id itemId)
        {
            if (selectedHero == null || itemId == null)
                return;

            IInventory<ISlot<IBaseItem>> inventory = selectedHero.ConsumableInventory;
            for (int i = 0; i < consumablesList.Count && i < inventory.Slots.Count; i++)
            {
                if (inventory.Slots[i].ItemId == itemId)
                {
                    consumablesList[i].ButtonActivated = true;
                    consumablesList[i].ActivationTime = Time.time;
                }
            }
        }

        private void Update()
        {
            Refresh();
        }

        public void Refresh()
        {
            IInventory<ISlot<IBaseItem>> inventory = selectedHero != null ? selectedHero.ConsumableInventory : null;

            for (int i = 0; i < consumablesList.Count; i++)
            {
                HUDPlayerEquipmentItem button = consumablesList[i];
                ISlot<IBaseItem> slot = inventory != null && i < inventory.Slots.Count ? inventory.Slots[i] : null;
                Assets._Inventory.New.Item item = slot != null ? slot.Item as Assets._Inventory.New.Item : null;

                if (item == null)
                {
                    button.SetItem(null, 0);
                    button.SetCooldown(0f, 0f);
                    button.IsActive = false;
                    button.ButtonActivated = false;
                    continue;
                }

                float lastActivation = inventory.GetLastActivationTime(item.Id);
                float cooldownLeft = item.Cooldown - (Time.time - lastActivation);

                button.SetItem(item.Icon, slot.Count);
                button.SetCooldown(cooldownLeft, item.Cooldown);
                button.IsActive = selectedHero.State != EntityState.Dead && item.CanBeUsed(inventory);

                // Cleared once the use is confirmed (its activation time is recorded) or the
                // item's cooldown has passed since the press.
                if (button.ButtonActivated && (lastActivation >= button.ActivationTime || Time.time - button.ActivationTime >= item.Cooldown))
                    button.ButtonActivated = false;
            }
        }
    }
}
