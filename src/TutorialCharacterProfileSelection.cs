/*
 * Shows a character-selection hint at a fixed position the first time the profile menu control is
 * shown. Closing the hint ends the tutorial through SimpleTutorial.
 */
using Assets._Manager;
using Assets._Tutorial;
using UnityEngine;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu.Profile;

public class TutorialCharacterProfileSelection : SimpleTutorial
{
    public TutorialCharacterProfileSelection()
    {
      
    }

    public override bool Init()
    {
        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.Control.ControlShown += OnProfileShown;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shared by the show handler and OnTutorialFinish, so the subscription is dropped on whichever
    /// runs first.
    /// </summary>
    private void ClearOnProfileShown()
    {
        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.Control.ControlShown -= OnProfileShown;
        }
    }

    /// <summary>
    /// Both arguments are ignored, so any ControlShown event fires the hint once and then unhooks.
    /// </summary>
    private void OnProfileShown(dfControl control, bool value)
    {
        ClearOnProfileShown();

        if (InputManager.InputType != InputType.Pad)
        {
            // Both input types place the message at the same fixed Vector2 of (750, 25).
            ShowMessagePos(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_SELECT_CHARACTER), new Vector2(750, 25));
        }
        else
        {
            ShowMessagePos(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_SELECT_CHARACTER_PAD), new Vector2(750, 25));
        }
    }

    protected override void OnTutorialFinish()
    {
        base.OnTutorialFinish();
        ClearOnProfileShown();
    }
}
