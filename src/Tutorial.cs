/*
 * Base class for a single tutorial step. A subclass overrides Init to decide whether it takes
 * part, then shows popups through the ShowMessage helpers. A static field holds the tutorial that
 * owns the popup, and showing a new popup force-finishes the previous owner. In tutorial mode with
 * allowSlowAction set, showing a popup sets Time.timeScale near zero, and closing or hiding it
 * restores 1. Finishing raises onTutorialFinish once with the player's don't-show-again choice.
 */
using Assets._Controller;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Texture;
using Assets.team;
using _GUI._Daikon.Popup;

using UnityEngine;


public class Tutorial: Object
{
    #region Properties

    /// <summary>
    /// Selects the popup's buttons through MsgDialogType and, unless overridden, whether a
    /// full-screen click blocker is used.
    /// </summary>
    public TutorialMessageType messageType;

    /// <summary>
    /// Forces the click blocker even for Auto messages; hideBlock takes priority over it.
    /// </summary>
    public bool forceClickBlock = false;

    public bool hideBlock = false;

    public bool allowSlowAction = true;

    private bool isTutorialFinished = false;

    private bool dontShowAgain = false;

    /// <summary>
    /// Shared by all tutorials, so only one of them owns the popup at a time.
    /// </summary>
    private static Tutorial lastPopupTutorial = null;

    public bool IsTutorialFinished
    {
        get
        {
            return isTutorialFinished;
        }
    }

    #endregion

    #region Events

    public event OnTutorialFinish onTutorialFinish;

    #endregion

    #region Protected functions

    /// <summary>
    /// The base returns false, so a subclass that does not override Init is never kept by the
    /// manager.
    /// </summary>
    public virtual bool Init()
    {
        return false;
    }

    /// <summary>
    /// Whatever messageType says, this overload always shows a medium popup with one OK button and
    /// the blocking flag set.
    /// </summary>
    protected virtual void ShowMessagePos(string message, Vector2 position)
    {
        // The previous owner is finished before slowing time, because its ForceFinish restores
        // timeScale to 1; the reverse order would leave the game running at normal speed.
        if (lastPopupTutorial != null && lastPopupTutorial != this)
            lastPopupTutorial.ForceFinish();

        if (TutorialManager.instance.isTutorialModeOn && allowSlowAction)
            SlowAction();

        UITutorialPopup.instance.ShowPopupProportional(message, DialogSize.Medium, OnTutMsgClose, DialogType.OneOkButton, 0f, true);
        lastPopupTutorial = this;
    }

    protected virtual void ShowMessageProportional(string message, Vector2 position, DialogSize size, float msgTime = 0f)
    {
        if (lastPopupTutorial != null && lastPopupTutorial != this)
            lastPopupTutorial.ForceFinish();

        if (TutorialManager.instance.isTutorialModeOn && allowSlowAction)
            SlowAction();

        // Non-Auto messages empty dfInputManager.AllowedForEventControls before showing; Auto
        // messages leave it unchanged.
        if (messageType != TutorialMessageType.Auto)
        {
            dfInputManager.AllowedForEventControls.Clear();
        }

        UITutorialPopup.instance.ShowPopupProportional(message, position, size, OnTutMsgClose, MsgDialogType, msgTime, IsSetFullScreenCollider);
        lastPopupTutorial = this;
    }

    /// <summary>
    /// Works like the overload above, but without a screen position.
    /// </summary>
    protected virtual void ShowMessageProportional(string message, DialogSize size, float msgTime = 0f)
    {
        if (lastPopupTutorial != null && lastPopupTutorial != this)
            lastPopupTutorial.ForceFinish();

        if (TutorialManager.instance.isTutorialModeOn && allowSlowAction)
            SlowAction();

        if (messageType != TutorialMessageType.Auto)
        {
            dfInputManager.AllowedForEventControls.Clear();
        }

        UITutorialPopup.instance.ShowPopupProportional(message, size, OnTutMsgClose, MsgDialogType, msgTime, IsSetFullScreenCollider);
        lastPopupTutorial = this;
    }

    /// <summary>
    /// Puts the texture on the dialog's full-screen sprite and shows it; HideTexturedShadow hides
    /// the sprite again.
    /// </summary>
    protected void ShowTexturedShadow(Texture textureToSet)
    {
        UITutorialDialog.instance.TextreSprite.Texture = textureToSet;
        UITutorialDialog.instance.SetVisibleFullScreenTexSprite(true);
    }

    protected void HideTexturedShadow()
    {
        UITutorialDialog.instance.SetVisibleFullScreenTexSprite(false);
    }

    #endregion

    #region Private functions

    private bool IsSetFullScreenCollider
    {
        get
        {
            // Examples: Auto without forceClickBlock gives false; PermHide gives true; hideBlock
            // set gives false in every case.
            return (messageType != TutorialMessageType.Auto || forceClickBlock) && !hideBlock;
        }
    }

    private DialogType MsgDialogType
    {
        get
        {
            // Unknown types fall back to no buttons, the same as Auto.
            switch (messageType)
            {
                case TutorialMessageType.Auto:
                    return DialogType.NoneButtons;
                case TutorialMessageType.HideNPermHide:
                    return DialogType.NormalButtons;
                case TutorialMessageType.PermHide:
                    return DialogType.OneOkButton;
                default:
                    return DialogType.NoneButtons;
            }
        }
    }

    /// <summary>
    /// Clearing the owner means the next popup, from any tutorial, will not force-finish this one.
    /// </summary>
    protected void HidePopup()
    {
        if (TutorialManager.instance.isTutorialModeOn && allowSlowAction)
            UnSlowAction();

        UITutorialPopup.instance.HidePopup();
        lastPopupTutorial = null;
    }

    /// <summary>
    /// The popup calls this when it closes. It keeps the choice for OnTutorialFinish to report,
    /// then hands it to PostOnTutMsgClose for subclasses. The popup owner stays set, so a later
    /// popup from another tutorial still force-finishes this one.
    /// </summary>
    protected virtual void OnTutMsgClose(bool dontShowAgain)
    {
        if (TutorialManager.instance.isTutorialModeOn && allowSlowAction)
            UnSlowAction();

        this.dontShowAgain = dontShowAgain;
        PostOnTutMsgClose(dontShowAgain);
    }
   
    protected virtual void PostOnTutMsgClose(bool dontShowAgain) { }

    private void SlowAction()
    {
        // Scaled time nearly stops but does not reach zero.
        Time.timeScale = 0.0001f;
    }

    private void UnSlowAction()
    {
        Time.timeScale = 1f;
    }

    protected IHeroControllable LocalHero
    {
        get
        {
            return PlayerManager.instance.LocalHero;
        }
    }

    /// <summary>
    /// The guard makes finishing happen once; a later ForceFinish only hides the popup. If nobody
    /// is subscribed, an error is logged but the tutorial is still marked finished.
    /// </summary>
    protected virtual void OnTutorialFinish()
    {
        if (this.isTutorialFinished)
            return;

        if (onTutorialFinish != null)
            onTutorialFinish(this, dontShowAgain);
        else
            Debug.LogError("Null onTutorialFinish in " + GetType());

        this.isTutorialFinished = true;
    }
    #endregion

    #region Public functions

    /// <summary>
    /// Hides the popup, which restores time scale when it applies, then runs the one-time finish.
    /// </summary>
    public void ForceFinish()
    {
        HidePopup();
        OnTutorialFinish();
    }

    #endregion
}
