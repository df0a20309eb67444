/*
 * Prompts the player to level up a skill after players are unlocked. When the unlock event fires,
 * the tutorial unhooks and schedules a check two time units later. If skill 0 or 1 already has a
 * level, the check only hides the popup. Otherwise it shows the hint and limits UI input to the
 * first skill's plus button. It also blocks world clicks, turns off the camera toggle, marks the
 * button with an indicator and dims the screen. A plus-button click from the skills HUD finishes
 * the tutorial and undoes that setup.
 */
using UnityEngine;
using Assets._Manager;
using _GUI._Daikon.HUD.Item;
using Assets.game;
using _GUI._Daikon.HUD;

/// <summary>
/// Показывается при открытии игроков
/// </summary>
public class TutorialOnGameUnlock : Tutorial
{
    /// <summary>
    /// Created only when the hint is shown; finish destroys it if it is present.
    /// </summary>
    private GUISelectiveShadowRenderer guiShadowSelection;

    public TutorialOnGameUnlock()
    {
    }

    public override bool Init()
    {
        base.messageType = TutorialMessageType.Auto;

        if (Singleton<TutorialManager>.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            GameManager.instance.onPlayersUnlockedEvent += OnPlayersUnlocked;

            return true;
        }

        return false;
    }

    private void OnPlayersUnlocked()
    {
        ClearConnections();

        GameManager.instance.StartFunctionAfterTime(AfterTime, 2);

        // During the wait, the allowed-controls list holds just a null entry; AfterTime clears it
        // first.
        dfInputManager.AllowedForEventControls.Add(null);
    }

    private void AfterTime()
    {
        dfInputManager.AllowedForEventControls.Clear();

        IHeroControllable local = PlayerManager.instance.LocalHero;

        // If either of the first two skills has a level above 0 (for example, skill 1 at level 1),
        // the hint is skipped and only HidePopup runs; OnTutorialFinish is not called on this
        // path.
        if ((local.GetSkill(0) != null && local.GetSkill(0).Level > 0) ||
           (local.GetSkill(1) != null && local.GetSkill(1).Level > 0))
        {
            HidePopup();

            return;
        }

        string text = string.Empty;

        if (InputManager.InputType != InputType.Pad)
            text = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_LEVELUP_SKILL);
        else
            text = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_LEVELUP_SKILL_PAD);

        ShowMessageProportional(text, _GUI._Daikon.Popup.DialogSize.Small);

        _GUI._Daikon.HUD.HUDSkills.instance.onPlusButtonClick += OnSkillLvlChange;

        Singleton<TutorialParticlesContainer>.instance.skillPlusIndicator.gameObject.SetActive(true);
        Singleton<TutorialParticlesContainer>.instance.skillPlusIndicator.position = _GUI._Daikon.HUD.HUDSkills.instance.skillItems[0].plusParticles.transform.position;
        // Only the first skill item's plus control is added, so it is the one UI control that
        // accepts input.
        dfInputManager.AllowedForEventControls.Add(_GUI._Daikon.HUD.HUDSkills.instance.skillItems[0].plus);

        ClickableObject.blockAllClicks = true;

        _GUI._Daikon.HUD.HUDToggleCamera camSw = Object.FindObjectOfType<_GUI._Daikon.HUD.HUDToggleCamera>();
        // The camera toggle is switched off if it was on; finish does not switch it back.
        if (camSw.Checked)
        {
            camSw.Checked = false;
        }

        _GUI._Daikon.HUD.HUDSkills.instance.skillItems[0].plusTutorialSupport.gameObject.SetActive(true);

        this.guiShadowSelection = GUISelectiveShadowRenderer.CreateGUISelection(null, _GUI._Daikon.HUD.HUDSkills.instance.skillItems[0].plus.GUIManager.RenderCamera);

        this.ShowTexturedShadow(this.guiShadowSelection.RenderTex);
    }

    private void OnSkillLvlChange(dfControl control, SkillHUDItem skillItem)
    {
        OnTutorialFinish();
    }

    /// <summary>
    /// Only a NullReferenceException, for example from a missing GameManager, is caught and logged.
    /// </summary>
    private void ClearConnections()
    {
        try
        {
            GameManager.instance.onPlayersUnlockedEvent -= OnPlayersUnlocked;
        }
        catch (System.NullReferenceException ex)
        {
            UnityEngine.Debug.LogError(ex);
        }
    }

    /// <summary>
    /// The unlock event is unhooked again because finish can run before players unlock.
    /// HUDSkills.instance and its first skill item are used without checks, so they must exist.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        ClearConnections();

        _GUI._Daikon.HUD.HUDSkills.instance.onPlusButtonClick -= OnSkillLvlChange;

        Singleton<TutorialParticlesContainer>.instance.skillPlusIndicator.gameObject.SetActive(false);

        ClickableObject.blockAllClicks = false;

        HidePopup();

        dfInputManager.AllowedForEventControls.Clear();

        _GUI._Daikon.HUD.HUDSkills.instance.skillItems[0].plusTutorialSupport.gameObject.SetActive(false);

        if (guiShadowSelection)
            GameObject.Destroy(guiShadowSelection.gameObject);

        HideTexturedShadow();

        base.OnTutorialFinish();
    }
}
