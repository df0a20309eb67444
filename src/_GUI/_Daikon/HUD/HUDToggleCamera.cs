/*
 * Keeps HUDShop.LockCamera in step with the checkbox. A checkbox change writes the static flag and
 * then raises CheckChanged.
 */
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The camera lock toggle: Checked locks the camera on the hero (HUDShop.LockCamera).
    /// </summary>
    public class HUDToggleCamera : MonoBehaviour
    {
        public delegate void OnCheckChanged();
        public event OnCheckChanged CheckChanged;

        public dfCheckbox checkbox;
        public dfTextureSprite tutorialSupportSprite;

        public bool Checked
        {
            // Without a checkbox the static flag itself is the state, so getting and setting still
            // work.
            get { return checkbox != null ? checkbox.IsChecked : HUDShop.LockCamera; }
            set
            {
                // With a checkbox, the flag is written only through OnCheckboxChanged, so the
                // checkbox stays the one source of the value.
                if (checkbox != null)
                    checkbox.IsChecked = value;
                else
                    SetChecked(value);
            }
        }

        private void Awake()
        {
            // The checkbox can be set in the inspector or found on the same GameObject; the
            // handler added here is removed again in OnDestroy.
            if (checkbox == null)
                checkbox = GetComponent<dfCheckbox>();
            if (checkbox != null)
                checkbox.CheckChanged += OnCheckboxChanged;
        }

        private void OnDestroy()
        {
            if (checkbox != null)
                checkbox.CheckChanged -= OnCheckboxChanged;
        }

        private void OnCheckboxChanged(dfControl control, bool value)
        {
            SetChecked(value);
        }

        private void SetChecked(bool value)
        {
            HUDShop.LockCamera = value;
            if (CheckChanged != null)
                CheckChanged();
        }
    }
}
