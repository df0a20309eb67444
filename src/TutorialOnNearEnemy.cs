/*
 * Teaches skill use when an enemy hero comes within reach. A per-second check, skipped while
 * players are locked, picks a search radius and resets the cooldown of the skill used for it. It
 * then searches a quad-tree circle for a visible, targetable hero of another team. On a hit it
 * stops checking, shows the hint and hooks the controller's skill events. It also highlights a
 * skill icon and the equipment items, limits UI input to them, places indicators, dims the screen,
 * blocks world clicks and turns off the camera toggle. Setting a target skill or activating a
 * skill finishes the tutorial and undoes this.
 */
using UnityEngine;
using Assets.game;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using System;
using System.Collections.Generic;

/// <summary>
/// Показывается при приближении к врагу
/// </summary>
public class TutorialOnNearEnemy : Tutorial
{
    /// <summary>
    /// Shader highlight over the chosen icons; finish uses its presence to decide whether to tear
    /// down the highlight objects and indicators.
    /// </summary>
    private GUIShaderBasedSelection guiSelection;
    private GUISelectiveShadowRenderer guiShadowSelection;

    public TutorialOnNearEnemy()
    {

    }


    public override bool Init()
    {
        base.messageType = TutorialMessageType.Auto;

        if (Singleton<TutorialManager>.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            GameManager.instance.onPerSecondUpdate += CheckHero;
            return true;
        }

        return false;
    }

    private void ClearConnections()
    {
        try
        {
            GameManager.instance.onPerSecondUpdate -= CheckHero;
        }
        catch (NullReferenceException ex)
        {
            UnityEngine.Debug.LogError(ex);
        }
    }

    private void CheckHero()
    {
        if (GameManager.instance.ArePlayersLocked)
            return;

        IHeroControllable local = PlayerManager.instance.LocalHero;

        //hack
        float searchRange = local.AttackRange;

        // Checks slots 0 to 2 in order and stops at the first skill with a level above 0. For
        // example, slot 0 at level 0 and slot 1 at level 1 with Range 6 and ExplosionRange 2 give
        // a radius of 5.9. With no levelled skill, the attack range is kept.
        for (int i = 0; i < 3; ++i)
        {
            Skill s = local.GetSkill(i);
            if (s != null && s.Level > 0)
            {
                searchRange = Mathf.Max(s.ExplosionRange, s.Range) - 0.1f;
                //hack for bastet
                s.ResetCooldown();
                break;
            }
        }

        var finds = QTree.QuadTreeFinder.FindCircle(local.QuadTreePosition, searchRange);
        // Only the first matching entity is acted on; the break prevents a second popup in the
        // same tick.
        foreach (Entity e in finds)
        {
            if (e.IsTargetable && e.EntityType == EType.Hero && e.EntityTeam != local.EntityTeam && e.MainRenderer.isVisible)
            {
                // Unhooked before the message is shown, so later ticks stop searching.
                GameManager.instance.onPerSecondUpdate -= CheckHero;

                string text = string.Empty;

                if(InputManager.InputType != InputType.Pad)
                    text = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_ENEMY_NEAR);
                else
                    text = LanguageManager.GetLocalizedString(LocalizationKey.POPUP_ENEMY_NEAR_PAD);

                InputManager.Controller.onCurrentTargetSkillSet += this.OnTargetSkillSet;
                InputManager.Controller.onSkillActivate += this.OnSkillActivate;

                ShowMessageProportional(text, _GUI._Daikon.Popup.DialogSize.Small);

                // Highlights skill 0 when its level is above 0, otherwise skill 1.
                SelectIcons(local.GetSkill(0).Level > 0 ? local.GetSkill(0) : local.GetSkill(1));
                break;
            }
        }
    }

    /// <summary>
    /// Finds skill HUD items and equipment items by scene search. The first collected icon is read
    /// at the end, so at least one icon must be found.
    /// </summary>
    private void SelectIcons(Skill skill)
    {

        var skillItems = UnityEngine.Object.FindObjectsOfType<_GUI._Daikon.HUD.Item.SkillHUDItem>();

        List<dfTextureSprite> guiIconsToBeSelected = new List<dfTextureSprite>();

        // Only the first HUD item showing the given skill is used.
        foreach (var skillItem in skillItems)
        {
            if (skillItem.Skill == skill)
            {
                dfInputManager.AllowedForEventControls.Add(skillItem.iconButton);

                guiIconsToBeSelected.Add(skillItem.icon);

                Singleton<TutorialParticlesContainer>.instance.skillIndicatorFast.gameObject.SetActive(true);
                Singleton<TutorialParticlesContainer>.instance.skillIndicatorFast.position = skillItem.icon.transform.position + (skillItem.icon.collider as BoxCollider).center;

                break;
            }
        }

        var eqItems = UnityEngine.Object.FindObjectsOfType<_GUI._Daikon.Item.HUDPlayerEquipmentItem>();

        int i = 0;
        // The first equipment item gets eq1Indicator and every later one moves eq2Indicator, so
        // with three items the last item's position wins.
        foreach (var eqItem in eqItems)
        {
            // Input is allowed both on the children of the item's skill button and on the item's
            // own children.
            dfInputManager.AllowedForEventControls.AddRange(eqItem.skillButton.GetComponentsInChildren<dfControl>());
            dfInputManager.AllowedForEventControls.AddRange(eqItem.GetComponentsInChildren<dfControl>());

            guiIconsToBeSelected.Add(eqItem.icon);


            if (i == 0)
            {
                Singleton<TutorialParticlesContainer>.instance.eq1Indicator.gameObject.SetActive(true);
                Singleton<TutorialParticlesContainer>.instance.eq1Indicator.position = eqItem.icon.transform.position + (eqItem.icon.collider as BoxCollider).center;
            }
            else
            {
                Singleton<TutorialParticlesContainer>.instance.eq2Indicator.gameObject.SetActive(true);
                Singleton<TutorialParticlesContainer>.instance.eq2Indicator.position = eqItem.icon.transform.position + (eqItem.icon.collider as BoxCollider).center;
            }

            ++i;
        }

        // Both renderers use the render camera of the first collected icon.
        this.guiSelection = GUIShaderBasedSelection.CreateGUISelection(guiIconsToBeSelected, guiIconsToBeSelected[0].GUIManager.RenderCamera);
        this.guiShadowSelection = GUISelectiveShadowRenderer.CreateGUISelection(null, guiIconsToBeSelected[0].GUIManager.RenderCamera);

        this.ShowTexturedShadow(this.guiShadowSelection.RenderTex);

        ClickableObject.blockAllClicks = true;

        _GUI._Daikon.HUD.HUDToggleCamera camSw = UnityEngine.Object.FindObjectOfType<_GUI._Daikon.HUD.HUDToggleCamera>();
        if (camSw.Checked)
        {
            camSw.Checked = false;
        }
    }

    private void OnSkillActivate(int obj)
    {
        OnTutorialFinish();
    }

    private void OnTargetSkillSet(Skill obj)
    {
        OnTutorialFinish();
    }

    /// <summary>
    /// Teardown of the highlight runs only when guiSelection was created, so finishing before an
    /// enemy is found just unhooks handlers and clears the input state.
    /// </summary>
    protected override void OnTutorialFinish()
    {
        HidePopup();

        ClearConnections();

        InputManager.Controller.onCurrentTargetSkillSet -= this.OnTargetSkillSet;
        InputManager.Controller.onSkillActivate -= this.OnSkillActivate;

        ClickableObject.blockAllClicks = false;

        dfInputManager.AllowedForEventControls.Clear();

        if (guiSelection != null)
        {
            GameObject.Destroy(guiSelection.gameObject);
            GameObject.Destroy(guiShadowSelection.gameObject);

            this.HideTexturedShadow();

            Singleton<TutorialParticlesContainer>.instance.eq1Indicator.gameObject.SetActive(false);
            Singleton<TutorialParticlesContainer>.instance.eq2Indicator.gameObject.SetActive(false);
            Singleton<TutorialParticlesContainer>.instance.skillIndicatorFast.gameObject.SetActive(false);
        }

        base.OnTutorialFinish();
    }
}
