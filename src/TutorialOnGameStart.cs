/*
 * Shows the welcome message as soon as Init passes its checks, with bots disabled and click
 * blocking forced. The message call receives the players' start lock time from the current game
 * settings.
 */
using UnityEngine;
using Assets._Tutorial;
using Assets._Manager;

/// <summary>
/// Туториал для начала игры
/// </summary>
public class TutorialOnGameStart : SimpleTutorial
{
    public TutorialOnGameStart()
    {
    }

    /// <summary>
    /// The message type, slow-action and click-block settings are assigned before the check, so
    /// they apply even when Init returns false.
    /// </summary>
    public override bool Init()
    {
        base.messageType = TutorialMessageType.Auto;

        this.allowSlowAction = false;
        this.forceClickBlock = true;

        if (Singleton<TutorialManager>.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            string msgText = string.Empty;

            if (InputManager.InputType != InputType.Pad)
                msgText = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_WELCOME);
            else
                msgText = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_WELCOME_PAD);

            // Bots are disabled only when tutorial mode is on and a local hero exists.
            BotManager.Commands.DisableBots();

            ShowMessageProportional(msgText, new Vector2(0.5f, 0.55f), _GUI._Daikon.Popup.DialogSize.Medium, InGameSettings.currentInstance.playersStartLockTime);

            return true;
        }

        return false;
    }
}
