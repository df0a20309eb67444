/*
 * Shows a leveling hint the first time a character is clicked in the profile menu. Closing the
 * hint ends the tutorial through SimpleTutorial.
 */
using Assets._Manager;
using Assets._Tutorial;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu.Profile;

public class TutorialCharacterProfile : SimpleTutorial
{
    public TutorialCharacterProfile()
    {

    }

    /// <summary>
    /// Subscribes only when the profile menu instance exists; otherwise it returns false.
    /// </summary>
    public override bool Init()
    {
        messageType = TutorialMessageType.PermHide;

        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.onCharacterClick += OnProfileShow;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The clicked character menu argument is not used. The handler detaches itself first so only
    /// the first click shows the hint.
    /// </summary>
    private void OnProfileShow(UICharacterMenu charMenu)
    {
        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.onCharacterClick -= OnProfileShow;
        }

        if (InputManager.InputType != InputType.Pad)
        {
            ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_LEVELING), _GUI._Daikon.Popup.DialogSize.Medium);
        }
        else
        {
            ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_LEVELING_PAD), _GUI._Daikon.Popup.DialogSize.Medium);
        }
    }

    /// <summary>
    /// Removes the click handler again in case no character was ever clicked.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        base.OnTutorialFinish();

        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.onCharacterClick -= OnProfileShow;
        }
    }
}
