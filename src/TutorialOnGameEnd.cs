/*
 * Shows a closing message when the match ends, but only in tutorial mode with a local hero
 * present. The game-end handler detaches itself and is removed again on finish.
 */
using System;
using Assets._Client;
using Assets._Manager;
using Assets._Tutorial;
using _GUI._Daikon.Popup;
using UnityEngine;
using Assets.game;

public class TutorialOnGameEnd : Tutorial
{

    public TutorialOnGameEnd()
    {

    }

    /// <summary>
    /// The message type is set even when Init returns false and nothing is subscribed.
    /// </summary>
    public override bool Init()
    {
        messageType = TutorialMessageType.PermHide;

        if (TutorialManager.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            GameManager.instance.onGameEndEvent += OnGameEnd;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The winning team and the score passed by the event are not used.
    /// </summary>
    private void OnGameEnd(Team arg1, float score)
    {
        ClearConnections();

        Debug.LogWarning("TODO translation");

        // Non-gamepad input gets an inline English string; gamepad input gets a localized string.
        string message = InputManager.InputType != InputType.Pad ? "Nice fight. This was your first combat experience. If you used your consumables, remember that you can refill them in certain points marked on the map. With that you just got everything covered to play the game. Good luck!"
            : LanguageManager.GetLocalizedString(LocalizationKey.POPUP_FIRST_EXPERIENCE_PAD);

        ShowMessageProportional(message, _GUI._Daikon.Popup.DialogSize.Small);
    }

    private void ClearConnections()
    {
        // If GameManager.instance is null, the unsubscribe throws a NullReferenceException. It is
        // caught and logged here, so OnTutorialFinish still completes.
        try
        {
            GameManager.instance.onGameEndEvent -= OnGameEnd;
        }
        catch (NullReferenceException e)
        {
            Debug.LogError(e);
        }
    }

    protected override void OnTutorialFinish()
    {
        base.OnTutorialFinish();
        ClearConnections();
    }
}
