/*
 * Waits for the local hero's first death and then shows a potion hint. The hint appears only when
 * both of the first two consumable slots hold an item. The death handler is detached on that first
 * death, and again when the tutorial finishes, so the hint can show at most once.
 */
using System;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Tutorial;
using _GUI._Daikon.Popup;
using _GUI._Daikon.HUD.Item;
using UnityEngine;

public class TutorialBombNPotion : Tutorial
{
    public TutorialBombNPotion()
    {
       
    }

    /// <summary>
    /// Removing the handler before adding it keeps a single subscription even if Init runs twice.
    /// Without a local hero nothing is hooked and false is returned.
    /// </summary>
    public override bool Init()
    {
        if (PlayerManager.instance.LocalHero != null)
        {
            PlayerManager.instance.LocalHero.onDeath -= Play;
            PlayerManager.instance.LocalHero.onDeath += Play;
            return true;
        }
        return false;
    }

    private void Play(IEntityControllable entity)
    {

        // Slots 0 and 1 are read without a bounds or null check on the hero. Any exception from a
        // missing hero or slot is caught and logged, so a death never throws out of this handler.
        try
        {
            if (PlayerManager.instance != null && PlayerManager.instance.LocalHero != null)
            {
                PlayerManager.instance.LocalHero.onDeath -= Play;
            }

            if (
                    PlayerManager.instance.LocalHero.ConsumableInventory.Slots[0].ItemId != null &&
                    PlayerManager.instance.LocalHero.ConsumableInventory.Slots[1].ItemId != null
               )
            {
                // Gamepad input gets its own localized text; every other input type shares one
                // text.
                if (InputManager.InputType != InputType.Pad)
                {
                    ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_POTINS), _GUI._Daikon.Popup.DialogSize.Small);
                }
                else
                {
                    ShowMessageProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_POTINS_PAD), _GUI._Daikon.Popup.DialogSize.Small);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Propably no items but heres log:\n" + e);
        }
    }

    protected override void OnTutorialFinish()
    {
        base.OnTutorialFinish();

        // Detaches Play here as well, for the case where the hero never died before the tutorial
        // ended.
        if (PlayerManager.instance != null && PlayerManager.instance.LocalHero != null)
        {
            PlayerManager.instance.LocalHero.onDeath -= Play;
        }
    }

}
