/*
 * Shows a death message, in its pad or non-pad form, the first time the local hero enters the Dead
 * state. It unhooks from state changes at once, so the message appears only once.
 */
using Assets._Controllable.BasicEntity;
using System;
using Assets._Manager;
using Assets.game;

/// <summary>
/// Туториал смерти
/// </summary>
public class TutorialOnDeath : Assets._Tutorial.SimpleTutorial
{
    private bool wasAttacking;

    public TutorialOnDeath()
    {
    }

    public override bool Init()
    {
        base.messageType = TutorialMessageType.PermHide;

        if (Singleton<TutorialManager>.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            PlayerManager.instance.LocalHero.LocalEntity.onStateChanged += OnStateChange;

            return true;
        }

        return false;
    }

    void OnStateChange(EntityState before, EntityState after, IEntityControllable e)
    {
        // Only the change into Dead counts; every other change passes without effect.
        if (after == EntityState.Dead)
        {
            // Unhooked before the message is shown, so a later death cannot repeat it.
            ClearConnections();
            ShowMessage();
        }
    }

    private void ShowMessage()
    {
        string a = string.Empty;

        if(InputManager.InputType != InputType.Pad)
            a = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_ON_DEATH);
        else
            a = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_ON_DEATH_PAD);

        ShowMessageProportional(a, _GUI._Daikon.Popup.DialogSize.Medium);
    }

    /// <summary>
    /// Only a NullReferenceException is caught and logged; other exceptions propagate out of
    /// finish.
    /// </summary>
    private void ClearConnections()
    {
        try
        {
            PlayerManager.instance.LocalHero.LocalEntity.onStateChanged -= OnStateChange;
        }
        catch (NullReferenceException ex)
        {
            UnityEngine.Debug.LogError(ex);
        }
    }

    protected override void OnTutorialFinish()
    {
        ClearConnections();

        base.OnTutorialFinish();
    }
}
