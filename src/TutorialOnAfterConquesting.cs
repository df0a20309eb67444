/*
 * Shows the game-goal hint once the local hero's team first takes a conquest point. Init chains
 * onto TutorialOnNearConquest's finish event when that tutorial is registered; otherwise it starts
 * listening at once. Listening means subscribing to every point's capture-team change. The first
 * capture by the hero's team unhooks all points, then shows the message, lights the score
 * indicator over the results HUD and dims the screen. Closing the message finishes the tutorial
 * and undoes that setup.
 */
using UnityEngine;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets.terrain;
using Assets.game;
using Assets._Client;

/// <summary>
/// Показывается после первого захвата КТ
/// </summary>
public class TutorialOnAfterConquesting : Tutorial
{
    public TutorialOnAfterConquesting()
    {

    }

    /// <summary>
    /// Created only when the hint is shown; finish destroys it if it is present.
    /// </summary>
    private GUISelectiveShadowRenderer guiShadowSelection;

    /// <summary>
    /// Needs at least one conquest point; with a null or empty list it returns false and hooks
    /// nothing.
    /// </summary>
    public override bool Init()
    {
        if (Singleton<TutorialManager>.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null && ConquestPoint.instances != null && ConquestPoint.instances.Count > 0)
        {
            base.messageType = TutorialMessageType.PermHide;

            // Capture listening starts after TutorialOnNearConquest finishes, or at once if it is not active.
            Tutorial nearConquest = Singleton<TutorialManager>.instance.GetTutorial(typeof(TutorialOnNearConquest));

            if (nearConquest != null)
                nearConquest.onTutorialFinish += OnNearConquestFinish;
            else
                OnNearConquestFinish(null, false);

            return true;
        }

        return false;
    }

    private void OnNearConquestFinish(Tutorial tut, bool dontShowAgain)
    {
        Tutorial nearConquest = Singleton<TutorialManager>.instance.GetTutorial(typeof(TutorialOnNearConquest));

        // Subscribes to the points registered at this moment; points added later are not watched.
        foreach (ConquestPoint point in ConquestPoint.instances)
        {
            point.onLastCaptureTeamChange += OnCaptureCp;
        }
    }

    private void OnCaptureCp(Team before, Team after)
    {
        // A change to any other team, including a loss by the hero's team, is ignored, and
        // listening continues.
        if (after != PlayerManager.instance.LocalHero.EntityTeam)
            return;

        // Every point is unhooked before the message is shown, so a further capture cannot show it
        // again.
        foreach (ConquestPoint point in ConquestPoint.instances)
        {
            point.onLastCaptureTeamChange -= OnCaptureCp;
        }

        OnConquestingPoint();
    }

    private void OnConquestingPoint()
    {
        string text = string.Empty;

        if(InputManager.InputType != InputType.Pad)
            text = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_GAME_GOAL);
        else
            text = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_GAME_GOAL_PAD);

        ShowMessageProportional(text, _GUI._Daikon.Popup.DialogSize.Medium);

        Singleton<TutorialParticlesContainer>.instance.scoreIndicator.gameObject.SetActive(true);

        // The results HUD is found by a scene search rather than stored; the indicator is placed
        // at the centre of its background.
        _GUI._Daikon.HUD.HUDResults hudResults = Object.FindObjectOfType<_GUI._Daikon.HUD.HUDResults>();

        Singleton<TutorialParticlesContainer>.instance.scoreIndicator.position = hudResults.BackgroundSprite.GetCenter();

        hudResults.TutorialBackgroundSprite.gameObject.SetActive(true);
        guiShadowSelection = GUISelectiveShadowRenderer.CreateGUISelection(null, hudResults.TutorialBackgroundSprite.GUIManager.RenderCamera);

        ShowTexturedShadow(guiShadowSelection.RenderTex);
    }


    /// <summary>
    /// Closing the message by any route ends the tutorial straight away.
    /// </summary>
    protected override void OnTutMsgClose(bool dontShowAgain)
    {
        base.OnTutMsgClose(dontShowAgain);

        OnTutorialFinish();
    }

    
    /// <summary>
    /// Points are unhooked again here in case the tutorial ends before any capture. The results HUD
    /// must exist in the scene, because it is used without a null check.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        if (ConquestPoint.instances != null)
        {
            foreach (ConquestPoint point in ConquestPoint.instances)
            {
                point.onLastCaptureTeamChange -= OnCaptureCp;
            }
        }

        _GUI._Daikon.HUD.HUDResults hudResults = Object.FindObjectOfType<_GUI._Daikon.HUD.HUDResults>();

        hudResults.TutorialBackgroundSprite.gameObject.SetActive(false);
        
        if (guiShadowSelection != null)
            GameObject.Destroy(guiShadowSelection.gameObject);

        HideTexturedShadow();

        Singleton<TutorialParticlesContainer>.instance.scoreIndicator.gameObject.SetActive(false);

        base.OnTutorialFinish();
    }
}
