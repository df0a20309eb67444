/*
 * Shows an inventory hint the first time the equipment view of the profile's character menu opens.
 * Closing that hint ends the tutorial through SimpleTutorial. The handler is detached on first use
 * and again on finish.
 */
using Assets._Manager;
using Assets._Tutorial;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu.Profile;

public class TutorialCharacterInventory : SimpleTutorial
{
    public TutorialCharacterInventory()
    {
      
    }

    /// <summary>
    /// Returns false, hooking nothing, when the profile menu instance does not exist yet.
    /// </summary>
    public override bool Init()
    {
        messageType = TutorialMessageType.PermHide;

        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.onCharacterClickMenu.onEquipmentShow += OnInventoryShow;
            return true;
        }

        return false;
    }

    private void OnInventoryShow()
    {
        // Unsubscribes before showing the message, so reopening the equipment view cannot show the
        // hint a second time.
        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.onCharacterClickMenu.onEquipmentShow -= OnInventoryShow;
        }

        if (InputManager.InputType != InputType.Pad)
        {
            ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_INVENTORY), _GUI._Daikon.Popup.DialogSize.Medium);
        }
        else
        {
            ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_INVENTORY_PAD), DialogSize.Medium);
        }
        
    }

    /// <summary>
    /// Detaches the handler too, in case the equipment view was never opened.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        base.OnTutorialFinish();

        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.onCharacterClickMenu.onEquipmentShow -= OnInventoryShow;
        }
    }
}
