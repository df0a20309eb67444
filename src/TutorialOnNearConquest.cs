/*
 * Guides the hero to a conquest point in stages. Init disables all points once players unlock and
 * waits for TutorialOnTooltipSkillHide to finish. After that, a once-per-second check looks for a
 * point whose visibility test passes for the hero, with 5 as the argument. A match shows the hint,
 * blocks UI input, marks the point with an effect and switches to watching terrain clicks. A click
 * inside that point's visibility range restores input, hides the hint and starts a per-second
 * check for the hero entering the range, which finishes the tutorial. Finish removes every
 * handler, destroys the effect and re-enables all points.
 */
using UnityEngine;
using System.Linq;
using Assets.terrain;
using Assets.game;
using Assets._Manager;
using Assets._Controllable.BasicEntity;

/// <summary>
/// Показывается при приближении к КТ
/// </summary>
public class TutorialOnNearConquest : Tutorial
{
    /// <summary>
    /// The point picked by the proximity check; both later stages test against its visibility
    /// range.
    /// </summary>
    private ConquestPoint selectedCP;
    /// <summary>
    /// Effect spawned on the chosen point; finish destroys it if it exists.
    /// </summary>
    private Transform cpSelectEffect;

    public TutorialOnNearConquest()
    {

    }

    public override bool Init()
    {
        base.messageType = TutorialMessageType.Auto;
        
        if (Singleton<TutorialManager>.instance.isTutorialModeOn && 
            PlayerManager.instance.LocalHero != null &&
            ConquestPoint.instances != null && ConquestPoint.instances.Count > 0)
        {
            // TutorialOnTooltipSkillHide must be registered, since its finish event is subscribed
            // without a null check.
            Tutorial tooltipHideTutorial = Singleton<TutorialManager>.instance.
                GetTutorial(typeof(TutorialOnTooltipSkillHide));

            tooltipHideTutorial.onTutorialFinish += GroundTooltipHide;

            GameManager.instance.onPlayersUnlockedEvent += GameManager_onPlayersUnlockedEvent;

            return true;
        }

        return false;
    }

    private void GameManager_onPlayersUnlockedEvent()
    {
        // Runs once: it unhooks itself, then disables every conquest point until finish re-enables
        // them.
        GameManager.instance.onPlayersUnlockedEvent -= GameManager_onPlayersUnlockedEvent;

        ConquestPoint.DisableAll();
    }

    private void GroundTooltipHide(Tutorial tut, bool dontShowAgain)
    {
        GameManager.instance.onPerSecondUpdate += CheckForHeroInTriggerPopupDistance;
    }

    private void CheckForHeroInTriggerPopupDistance()
    {
        // Takes the first point in list order that passes, which need not be the nearest.
        ConquestPoint closestCp = ConquestPoint.instances.FirstOrDefault(cp => cp.HasInVisibilityRange(PlayerManager.instance.LocalHero, 5));

        if (closestCp == null)
            return;

        ShowPopupText();

        DisableGUIControls();

        selectedCP = closestCp;

        CreateFxDiscOnConquestPoint(closestCp);

        // The per-second check is replaced by the click handler, so the popup is shown only once.
        GameManager.instance.onPerSecondUpdate -= CheckForHeroInTriggerPopupDistance;

        TerrainMap.onTerrainClick += CheckForClickInConquestPointRange;
    }

    private void CheckForClickInConquestPointRange(Vector3 targetPosition)
    {
        if (selectedCP == null)
        {
            Debug.LogError("[TutorialOnNearConquest] Selected CP is null");
            return;
        }

        // Clicks outside the point's visibility range are ignored, and the handler stays attached.
        if (!selectedCP.HasInRange(targetPosition, selectedCP.VisibilityRange))
            return;

        EnableGUIControls();

        HidePopup();

        TerrainMap.onTerrainClick -= CheckForClickInConquestPointRange;

        // From here the tutorial waits for the hero to reach the range, not just the click target.
        GameManager.instance.onPerSecondUpdate += CheckForHeroInConquestPointRange;
    }

    private void CheckForHeroInConquestPointRange()
    {
        if (selectedCP == null)
        {
            Debug.LogError("[TutorialOnNearConquest] Selected CP is null");
            return;
        }

        if (!selectedCP.HasInRange(PlayerManager.instance.LocalHero, selectedCP.VisibilityRange))
            return;

        OnTutorialFinish();
    }

    private static void EnableGUIControls()
    {
        dfInputManager.AllowedForEventControls.Clear();
    }

    private void CreateFxDiscOnConquestPoint(ConquestPoint closestCp)
    {
        this.cpSelectEffect = EffectManager.CreateFxEffect<Transform>(TutorialManager.instance.tutorialCpSelect, EffectManager.Transform, closestCp.Position);
    }

    /// <summary>
    /// Adds a null entry to the allowed list; EnableGUIControls clears the whole list, not only
    /// this entry.
    /// </summary>
    private static void DisableGUIControls()
    {
        dfInputManager.AllowedForEventControls.Add(null);
    }

    private void ShowPopupText()
    {
        string text = string.Empty;

        if (InputManager.InputType != InputType.Pad)
            text = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CP);
        else
            text = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CP_PAD);
        
        ShowMessageProportional(text, new Vector2(0.5f, 0.7f), _GUI._Daikon.Popup.DialogSize.Small);
    }

    /// <summary>
    /// Removes the handlers of all three stages whatever stage is active, because removing a
    /// handler that is not attached has no effect.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        if(this.cpSelectEffect)
            GameObject.Destroy(this.cpSelectEffect.gameObject);

        GameManager.instance.onPerSecondUpdate -= CheckForHeroInConquestPointRange;
        GameManager.instance.onPerSecondUpdate -= CheckForHeroInTriggerPopupDistance;
        TerrainMap.onTerrainClick -= CheckForClickInConquestPointRange;

        ConquestPoint.EnableAll();

        HidePopup();

        GameManager.instance.onPlayersUnlockedEvent -= GameManager_onPlayersUnlockedEvent;

        dfInputManager.AllowedForEventControls.Clear();

        base.OnTutorialFinish();
    }
}
