/*
 * Runs after TutorialOnTooltipPointsHide finishes. One second later it shows a camera hint and
 * unchecks the camera toggle. It then spotlights the toggle with a shadow overlay and particle
 * indicator, blocks clicks, and lets only the toggle's controls receive input. The next change of
 * the toggle ends the tutorial and undoes these steps.
 */
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Tutorial;

using Assets.game;
using UnityEngine;
using System.Collections.Generic;
using _GUI._Daikon.HUD;
using _GUI._Daikon.Popup;

public class TutorialOnTooltipMapHide : Tutorial
{
    private GUISelectiveShadowRenderer guiShadowSelection;

    public TutorialOnTooltipMapHide()
    {
     
    }

    public override bool Init()
    {
        if (TutorialManager.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            messageType = TutorialMessageType.Auto;

            // Depends on TutorialManager having a TutorialOnTooltipPointsHide registered; its
            // finish event starts this tutorial.
            Tutorial tut = TutorialManager.instance.GetTutorial(typeof(TutorialOnTooltipPointsHide));
            tut.onTutorialFinish += OnMapTooltipHide;

            return true;
        }

        return false;
    }

    /// <summary>
    /// The finished tutorial and its dont-show-again flag are ignored; the popup is simply
    /// scheduled one second later.
    /// </summary>
    private void OnMapTooltipHide(Tutorial tut, bool dontShowAgain)
    {
        GameManager.instance.StartFunctionAfterTime(ShowPopup, 1f);
    }

    private void ShowPopup()
    {
        string message = InputManager.InputType != InputType.Pad ? LanguageManager.GetLocalizedString(LocalizationKey.POPUP_UNLOCKED_CAMERA)
            : LanguageManager.GetLocalizedString(LocalizationKey.POPUP_UNLOCKED_CAMERA_PAD);

        ShowMessageProportional(message, _GUI._Daikon.Popup.DialogSize.Small);

        var camToggle = FindObjectOfType<HUDToggleCamera>();

        // Unchecked before CheckChanged is hooked, so this forced reset does not itself end the
        // tutorial.
        if (camToggle.Checked)
        {
            camToggle.Checked = false;
        }

        camToggle.CheckChanged += OnCameraChecked;

        SelectIcons(camToggle);
    }

    private void SelectIcons(HUDToggleCamera camToggle)
    {
        List<dfTextureSprite> spriteList = new List<dfTextureSprite>();
      
        // The support sprite is made visible here and hidden again on finish. The list only
        // supplies the render camera, since the shadow renderer gets null.
        camToggle.tutorialSupportSprite.IsVisible = true;
        spriteList.Add(camToggle.tutorialSupportSprite);

        guiShadowSelection = GUISelectiveShadowRenderer.CreateGUISelection(null, spriteList[0].GUIManager.RenderCamera);
        ShowTexturedShadow(guiShadowSelection.RenderTex);
        
        TutorialParticlesContainer.instance.camIndicator.gameObject.SetActive(true);
        TutorialParticlesContainer.instance.camIndicator.position = camToggle.transform.position;

        ClickableObject.blockAllClicks = true;

        // Replaces the allowed-controls list rather than appending to it. GetComponentsInChildren
        // includes the toggle's own dfControl along with its children.
        dfInputManager.AllowedForEventControls = new List<dfControl>(camToggle.GetComponentsInChildren<dfControl>());
    }

    private void OnCameraChecked()
    {
        OnTutorialFinish();
    }

    /// <summary>
    /// Looks up the camera toggle again instead of keeping a reference, then detaches the handler
    /// and hides the support sprite.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        ClickableObject.blockAllClicks = false;
        dfInputManager.AllowedForEventControls.Clear();

        var camToggle = FindObjectOfType<HUDToggleCamera>();
        camToggle.CheckChanged -= OnCameraChecked;
        camToggle.tutorialSupportSprite.IsVisible = false;

        HidePopup();

        if (guiShadowSelection)
        {
            Destroy(guiShadowSelection.gameObject);
        }
        TutorialParticlesContainer.instance.camIndicator.gameObject.SetActive(false);

        HideTexturedShadow();

        base.OnTutorialFinish();
    }
}
