/*
 * Runs after TutorialOnNearConquest finishes. Two and a half seconds later it shows a minimap
 * hint. It marks the minimap with a particle indicator and a shadow overlay selecting the map
 * sprite, and blocks clicks except on the dialog's own controls. Closing the message ends the
 * tutorial, which removes the overlay, indicator and input limits.
 */
using Assets._Manager;
using Assets.game;
using _GUI._Daikon.HUD;
using _GUI._Daikon.Popup;
using UnityEngine;
using System.Collections.Generic;
using Assets._Tutorial;

public class TutorialOnTooltipPointsHide : Tutorial
{
    private GUISelectiveShadowRenderer guiShadowSelection;

    public TutorialOnTooltipPointsHide()
    {
      
    }

    public override bool Init()
    {
        if (TutorialManager.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            hideBlock = true;
            messageType = TutorialMessageType.PermHide;

            // Depends on a TutorialOnNearConquest being registered with TutorialManager.
            Tutorial tut = TutorialManager.instance.GetTutorial(typeof(TutorialOnNearConquest));

            tut.onTutorialFinish += OnPointsTooltipHide;
            return true;
        }

        return false;
    }

    private void OnPointsTooltipHide(Tutorial tut, bool dontShowAgain)
    {
        GameManager.instance.StartFunctionAfterTime(ShowPopup, 2.5f);
    }

    private void ShowPopup()
    {
        string message = InputManager.InputType != InputType.Pad ? LanguageManager.GetLocalizedString(LocalizationKey.POPUP_LOOK_AT_MAP)
            : LanguageManager.GetLocalizedString(LocalizationKey.POPUP_LOOK_AT_MAP_PAD);

        ShowMessageProportional(message, _GUI._Daikon.Popup.DialogSize.Small);

        TutorialParticlesContainer.instance.mapIndicator.gameObject.SetActive(true);

        var map = FindObjectOfType<HUDMiniMap>();
        // The indicator sits at a fixed offset from the minimap's transform position.
        TutorialParticlesContainer.instance.mapIndicator.position = map.transform.position + new Vector3(-0.228f, -0.133f, 0f);

        // Appends the dialog's controls rather than replacing the list. The popup has to stay
        // clickable, because closing it is what finishes this tutorial.
        dfInputManager.AllowedForEventControls.AddRange(UITutorialDialog.instance.GetComponentsInChildren<dfControl>());

        ClickableObject.blockAllClicks = true;

        SelectMinimap(map);
    }

    private void SelectMinimap(HUDMiniMap minimap)
    {
        List<dfTextureSprite> spriteList = new List<dfTextureSprite>();
        spriteList.Add(minimap.map);
       
        // Unlike the other shadow overlays, this one receives the minimap sprite as its selection
        // list.
        guiShadowSelection = GUISelectiveShadowRenderer.CreateGUISelection(spriteList, spriteList[0].GUIManager.RenderCamera);
        ShowTexturedShadow(guiShadowSelection.RenderTex);
        
        ClickableObject.blockAllClicks = true;
    }
  
    /// <summary>
    /// The base close handling runs before finishing, so the popup is closed first.
    /// </summary>
    protected override void OnTutMsgClose(bool dontShowAgain)
    {
        base.OnTutMsgClose(dontShowAgain);
        OnTutorialFinish();
    }

    protected override void OnTutorialFinish()
    {
        TutorialParticlesContainer.instance.mapIndicator.gameObject.SetActive(false);

        // Clears the whole allowed list, including entries added by anything else.
        dfInputManager.AllowedForEventControls.Clear();
        ClickableObject.blockAllClicks = false;
        
        if (guiShadowSelection)
        {
            Destroy(guiShadowSelection.gameObject);
        }
    
        HideTexturedShadow();

        base.OnTutorialFinish();
    }

   
}
