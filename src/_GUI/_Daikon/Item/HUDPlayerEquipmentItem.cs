using UnityEngine;

namespace _GUI._Daikon.Item
{
    /// <summary>
    /// One consumable button of the HUD (HUDConsumables). HUDConsumables keeps it up to date with
    /// the hero's consumable slot of the same Slot index; a click uses that slot through the input
    /// controller.
    /// </summary>
    public class HUDPlayerEquipmentItem : MonoBehaviour
    {
        public dfButton skillButton;
        public dfTextureSprite icon;
        public dfLabel countLabel;
        public dfSprite cooldownSprite;
        public dfLabel cooldownLabel;

        private bool isActive;

        /// <summary>
        /// Index of the consumable slot this button shows.
        /// </summary>
        public int Slot { get; set; }

        /// <summary>
        /// The slot holds an item the hero may use now.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                if (skillButton != null)
                    skillButton.IsEnabled = value;
            }
        }

        /// <summary>
        /// Set when the item was sent for use (HUDConsumables.ActivateButtonsWithItem) and cleared
        /// once the use is confirmed or the item's cooldown has passed, so a second press is not
        /// sent meanwhile.
        /// </summary>
        public bool ButtonActivated { get; set; }

        public float ActivationTime { get; set; }

        public void SetItem(Texture2D itemIcon, int count)
        {
            icon.Texture = itemIcon;
            icon.IsVisible = itemIcon != null;
            if (countLabel != null)
                countLabel.Text = count > 1 ? count.ToString() : string.Empty;
        }

        /// <summary>
        /// cooldownLeft in seconds out of cooldown seconds.
        /// </summary>
        public void SetCooldown(float cooldownLeft, float cooldown)
        {
            bool running = cooldownLeft > 0f && cooldown > 0f;
            if (cooldownSprite != null)
            {
                cooldownSprite.FillAmount = running ? cooldownLeft / cooldown : 0f;
                cooldownSprite.IsVisible = running;
            }
            if (cooldownLabel != null)
            {
                cooldownLabel.Text = running ? Mathf.CeilToInt(cooldownLeft).ToString() : string.Empty;
                cooldownLabel.IsVisible = running;
            }
        }

        public void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (InputManager.Controller != null)
                InputManager.Controller.UseConsumable(Slot);
            mouseEvent.Use();
        }
    }
}
