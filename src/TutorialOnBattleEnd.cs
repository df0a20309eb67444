/*
 * Shows a first-experience message once the local hero leaves a fight in which it took damage and
 * no hostile target is close by. It follows the hero entity's state changes. Leaving Cast or
 * Attack while LostLife is above 1 arms a flag, and any change into or out of Dead clears it. A
 * later change to Idle or Run, with no targetable entity of another team in the nearby quad-tree
 * rectangle, shows the message and unhooks the handler.
 */
using Assets._Controllable.BasicEntity;
using System;
using Assets._Manager;
using Assets.game;

/// <summary>
/// Туториал для окончания битвы
/// </summary>
public class TutorialOnBattleEnd : Assets._Tutorial.SimpleTutorial
{
    /// <summary>
    /// Set when an attack or cast ends after the hero has lost more than 1 life; cleared on death
    /// or respawn.
    /// </summary>
    private bool wasAttacking;

    public TutorialOnBattleEnd()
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
        // Entering or leaving Dead resets the flag, so a fight that ends in death never triggers
        // the message.
        if (after == EntityState.Dead || before == EntityState.Dead)
        {
            wasAttacking = false;
            return;
        }

        if (!wasAttacking)
        {
            if (before == EntityState.Cast || before == EntityState.Attack)
            {
                // LostLife must exceed 1. For example, a value of exactly 1 keeps the flag false,
                // and the next attack end checks again.
                wasAttacking = PlayerManager.instance.LocalHero.LostLife > 1;
            }
        }

        if (wasAttacking)
        {
            if (after == EntityState.Idle || after == EntityState.Run)
            {
                // Searches around the hero with 5 as the extent. Any targetable entity of another
                // team found there postpones the message until a later Idle or Run change.
                var finds = QTree.QuadTreeFinder.FindRect(
                    PlayerManager.instance.LocalHero.QuadTreePosition, 5);


                foreach (var f in finds)
                {
                    if (f.IsTargetable && f.EntityTeam != PlayerManager.instance.LocalHero.EntityTeam) 
                    {
                        return;    
                    }
                }

                ShowMessage();
            }
        }
    }

    private void ShowMessage()
    {
        string a = string.Empty;

        if(InputManager.InputType != InputType.Pad)
            a = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_FIRST_EXPERIENCE);
        else
            a = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_FIRST_EXPERIENCE_PAD);

        ShowMessageProportional(a, _GUI._Daikon.Popup.DialogSize.Medium);

        // Unhooking after showing means the message appears only once.
        ClearConnections();
    }

    /// <summary>
    /// Any exception while unhooking, such as a missing hero, is logged instead of thrown, so
    /// finishing still reaches the base call.
    /// </summary>
    private void ClearConnections()
    {
        try
        {
            PlayerManager.instance.LocalHero.LocalEntity.onStateChanged -= OnStateChange;
        }
        catch (Exception ex)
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
