/*
 * Waits for the in-game shop to open, then walks the player through a purchase. It shows a
 * purchase hint and reveals a support sprite on a shop button. It also limits UI input to that
 * button's surroundings, blocks world clicks, dims the screen and marks the button with a particle
 * indicator. Init subscribes to the shop's show event, and the first show builds the whole setup.
 * Clicking the button finishes the tutorial, which undoes each step and drops both subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets._Manager;
using _GUI._Daikon.HUD;

/// <summary>
/// Туториал для магазина
/// </summary>
public class TutorialInGameShopBuy : Tutorial
{
    /// <summary>
    /// Created when the shop opens; its render texture feeds the dimmed overlay, and finish
    /// destroys its object.
    /// </summary>
    private GUISelectiveShadowRenderer guiShadowSelection;

    public TutorialInGameShopBuy()
    {

    }

    /// <summary>
    /// Found as the parent of the support sprite; its click subscription is what ends the tutorial.
    /// </summary>
    private dfButton button;
    private dfTextureSprite spriteSupport;

    /// <summary>
    /// Returns false with nothing subscribed when tutorial mode is off or there is no local hero;
    /// otherwise it waits for the shop to open.
    /// </summary>
    public override bool Init()
    {
        base.messageType = TutorialMessageType.Auto;

        this.allowSlowAction = false;

        if (Singleton<TutorialManager>.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            _GUI._Daikon.Layout.UIGameLayout.instance.HUDShop.onShowShow += OnShopShow;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs both on the first shop show and on finish, so it checks that the layout still exists
    /// and that the button has been found.
    /// </summary>
    private void ClearConnections()
    {
        if (_GUI._Daikon.Layout.UIGameLayout.instance != null)
        {
            _GUI._Daikon.Layout.UIGameLayout.instance.HUDShop.onShowShow -= OnShopShow;
        }

        if (button)
        {
            button.onClick -= OnButtonClick;
        }
    }

    private void OnShopShow()
    {
        // The show subscription is dropped first, so reopening the shop does not rebuild the
        // selection.
        ClearConnections();

        _GUI._Daikon.Layout.UIGameLayout.instance.HUDShop.onShowShow -= OnShopShow;

        if(InputManager.InputType != InputType.Pad)
            ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_PURCHASE_INGAME), new Vector2(0.3f, 0.5f), _GUI._Daikon.Popup.DialogSize.Small);
        else
            ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_PURCHASE_INGAME_PAD), new Vector2(0.3f, 0.5f), _GUI._Daikon.Popup.DialogSize.Small);

        this.spriteSupport = _GUI._Daikon.Layout.UIGameLayout.instance.HUDShop.tutorialShopSupport;
        this.spriteSupport.gameObject.SetActive(true);
        this.button = this.spriteSupport.transform.parent.GetComponent<dfButton>();

        this.button.onClick += OnButtonClick;
        
        // Only controls under the button's parent accept UI input now; finish clears the whole
        // list.
        dfInputManager.AllowedForEventControls.AddRange(button.transform.parent.GetComponentsInChildren<dfControl>());

        ClickableObject.blockAllClicks = true;

        this.guiShadowSelection = GUISelectiveShadowRenderer.CreateGUISelection(null, this.spriteSupport.GUIManager.RenderCamera);

        this.ShowTexturedShadow(this.guiShadowSelection.RenderTex);

        Singleton<TutorialParticlesContainer>.instance.shopPriceIndicator.gameObject.SetActive(true);
        Singleton<TutorialParticlesContainer>.instance.shopPriceIndicator.position = button.GetCenter();

        // Adds 350 to both values when either is short. Example: Cash 100 and TotalCash 900 become
        // 450 and 1250; if both are already 350 or more, nothing changes.
        if (LocalHero.Wallet.Cash < 350 || LocalHero.Wallet.TotalCash < 350)
        {
            LocalHero.Wallet.Cash += 350;
            LocalHero.Wallet.TotalCash += 350;
        }
    }

    private void OnButtonClick(dfButton obj)
    {
        OnTutorialFinish();
    }
    /// <summary>
    /// Expects OnShopShow to have run, because spriteSupport is used here without a check.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        HidePopup();

        ClickableObject.blockAllClicks = false;

        this.spriteSupport.gameObject.SetActive(false);

        dfInputManager.AllowedForEventControls.Clear();

        Singleton<TutorialParticlesContainer>.instance.shopPriceIndicator.gameObject.SetActive(false);

        this.HideTexturedShadow();

        if (guiShadowSelection)
            GameObject.Destroy(guiShadowSelection.gameObject);


        ClearConnections();

        base.OnTutorialFinish();
    }
}
