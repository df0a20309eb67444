/*
 * Waits for the first level change of any of the hero's first three skills. Two seconds later it
 * shows a hint, slows every tower, stops passive experience, and highlights that skill's HUD icon.
 * While the hint is up, clicks are blocked outside the allowed controls. Hiding the skill tooltip
 * ends the tutorial, and OnTutorialFinish undoes each change: input, experience rate, tower boost,
 * overlays and indicators.
 */
using Assets._Client;
using Assets._Common.Game;
using Assets._Common.Input;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Tutorial;
using Assets.game;
using Assets.terrain;
using UnityEngine;
using _GUI._Daikon.HUD;
using _GUI._Daikon.HUD.Item;

public class TutorialOnSkillUpgrade : Tutorial
{
    /// <summary>
    /// Selection built over the chosen skill's icon sprite; destroyed on finish.
    /// </summary>
    private GUIShaderBasedSelection guiSelection;
    private GUISelectiveShadowRenderer guiShadowSelection;
    private Skill selectedSkill;

    /// <summary>
    /// Created once in Init so the same instance is applied to the towers and later removed from
    /// them.
    /// </summary>
    private EntityBoost uberSlow;

    /// <summary>
    /// Passive experience rate saved before it is zeroed, and written back on finish.
    /// </summary>
    private int expPerSecTmp;

    public TutorialOnSkillUpgrade()
    {
        
    }

    public override bool Init()
    {
        allowSlowAction = false;

        messageType = TutorialMessageType.Auto;

        if (TutorialManager.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            // Casts the local entity to Hero; a non-Hero entity would throw here.
            Hero hero = (Hero) PlayerManager.instance.LocalHero.LocalEntity;

            hero.GetSkill(0).onSkillLevelChange += OnSkillLvlChange;
            hero.GetSkill(1).onSkillLevelChange += OnSkillLvlChange;
            hero.GetSkill(2).onSkillLevelChange += OnSkillLvlChange;

            uberSlow = new EntityBoost(-1000, true, Assets._Controllable._EntityPreferences.BoostType.MSpeed, 10000f, hero, null);

            return true;
        }

        return false;
    }

    private void ClearConnections()
    {
        if (PlayerManager.instance.LocalHero != null)
        {
            Hero hero = (Hero)PlayerManager.instance.LocalHero.LocalEntity;

            hero.GetSkill(0).onSkillLevelChange -= OnSkillLvlChange;
            hero.GetSkill(1).onSkillLevelChange -= OnSkillLvlChange;
            hero.GetSkill(2).onSkillLevelChange -= OnSkillLvlChange;
        }

    }

    /// <summary>
    /// Any of the three skills can trigger this handler. All three are unhooked at once, so only
    /// the first level change counts. The skill is stored because ShowMessage runs later through
    /// the 2-second delay and takes no arguments.
    /// </summary>
    private void OnSkillLvlChange(int before, int after, Skill skill)
    {
        ClearConnections();

        selectedSkill = skill;
        GameManager.instance.StartFunctionAfterTime(ShowMessage, 2f);
    }

    private void ShowMessage()
    {
        string message = InputManager.InputType != InputType.Pad ? LanguageManager.GetLocalizedString(LocalizationKey.POPUP_HOLD_SKILL) 
            : LanguageManager.GetLocalizedString(LocalizationKey.POPUP_HOLD_SKILL_PAD);

        ShowMessageProportional(message, _GUI._Daikon.Popup.DialogSize.Small);

        // The tooltip's hide event is what ends the tutorial.
        _GUI._Daikon.HUD.HUDSkillTooltip.instance.onHide += OnTooltipHide;

        foreach (var e in EntityManager.instance.GetEntitiesOfType(EType.TOWER))
        {
            e.Controller.HandleEntityBoost(uberSlow);
        }

        // Must be saved before the rate is set to 0, or the restore in OnTutorialFinish would lose
        // the real value.
        expPerSecTmp = InGameSettings.currentInstance.levelSettings.expPerSecond;
        InGameSettings.currentInstance.levelSettings.expPerSecond = 0;

        SelectIcons(selectedSkill);
    }

    private void SelectIcons(Skill skill)
    {
        // Stops at the first HUD item whose Skill matches. At least one must match, because
        // spriteList[0] is read below. The particle indicator is placed at the icon's transform
        // position plus its box collider centre, and the icon's button is added to the allowed
        // input controls.
        var skillHUDItems = FindObjectsOfType<SkillHUDItem>();
        System.Collections.Generic.List<dfTextureSprite> spriteList = new System.Collections.Generic.List<dfTextureSprite>();

        foreach (var skillHUDItem in skillHUDItems)
        {
            if (skillHUDItem.Skill == skill)
            {
                spriteList.Add(skillHUDItem.icon);

                dfInputManager.AllowedForEventControls.Add(skillHUDItem.iconButton);

                TutorialParticlesContainer.instance.skillIndicator.gameObject.SetActive(true);
                TutorialParticlesContainer.instance.skillIndicator.position = skillHUDItem.icon.transform.position + (skillHUDItem.icon.collider as BoxCollider).center;
                break;
            }
        }

        HUDSkillTooltip.instance.tutorialBcgSupport.gameObject.SetActive(true);

        guiSelection = GUIShaderBasedSelection.CreateGUISelection(spriteList, spriteList[0].GUIManager.RenderCamera);

        // The shadow renderer gets a null sprite list and only borrows the icon's render camera.
        // Its render texture feeds the textured shadow.
        guiShadowSelection = GUISelectiveShadowRenderer.CreateGUISelection(null, spriteList[0].GUIManager.RenderCamera);
        ShowTexturedShadow(guiShadowSelection.RenderTex);

        // Reset to false first thing in OnTutorialFinish.
        ClickableObject.blockAllClicks = true;
    }

    private void OnTooltipHide(HUDSkillTooltip obj)
    {
        OnTutorialFinish();
    }

    protected override void OnTutorialFinish()
    {
        // Input is restored first, then the experience rate, the tooltip handler, the popup, the
        // overlays and indicators, and the tower boost. The skill subscriptions are cleared last.
        ClickableObject.blockAllClicks = false;
        dfInputManager.AllowedForEventControls.Clear();

        InGameSettings.currentInstance.levelSettings.expPerSecond = expPerSecTmp;

        _GUI._Daikon.HUD.HUDSkillTooltip.instance.onHide -= OnTooltipHide;

        HidePopup();

        // Unity's bool conversion is false for a null or already destroyed object.
        if (guiSelection)
        {
            Destroy(guiSelection.gameObject);
        }
        Destroy(guiShadowSelection.gameObject);

        HideTexturedShadow();

        _GUI._Daikon.HUD.HUDSkillTooltip.instance.tutorialBcgSupport.gameObject.SetActive(false);
        TutorialParticlesContainer.instance.skillIndicator.gameObject.SetActive(false);

        foreach (var e in EntityManager.instance.GetEntitiesOfType(EType.TOWER))
        {
            e.Controller.HandleRemoveEntityBoost(uberSlow);
        }

        base.OnTutorialFinish();

        ClearConnections();
    }
    
}
