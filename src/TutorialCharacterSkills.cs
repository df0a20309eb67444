/*
 * Shows a skill-customizing hint the first time the skills view of the character menu opens. The
 * hint sits at a fixed position, and closing it ends the tutorial through SimpleTutorial.
 */
using Assets._Manager;
using Assets._Tutorial;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Menu.Profile;

public class TutorialCharacterSkills : SimpleTutorial
{
    public TutorialCharacterSkills()
    {

    }

    public override bool Init()
    {
        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.onCharacterClickMenu.onSkillsShow += OnSkillsShow;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called from both the show handler and finish, so the subscription is removed whichever way
    /// the tutorial ends.
    /// </summary>
    private void ClearConnections()
    {

        if (UIProfileMenu.instance != null)
        {
            UIProfileMenu.instance.onCharacterClickMenu.onSkillsShow -= OnSkillsShow;
        }
    }

    private void OnSkillsShow()
    {
        ClearConnections();

        if (InputManager.InputType != InputType.Pad)
        {
            // The same fixed position, (100, 500), is used for both input types.
            ShowMessagePos(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CUSTOMIZE_SKILLS), new UnityEngine.Vector2(100, 500));
        }
        else
        {
            ShowMessagePos(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CUSTOMIZE_SKILLS_PAD), new UnityEngine.Vector2(100, 500));
        }
    }

    protected override void OnTutorialFinish()
    {
        base.OnTutorialFinish();
        ClearConnections();
    }
}
