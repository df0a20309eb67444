/*
 * Drives the skills menu with a gamepad. The right stick moves a selection index over the skill
 * sliders and nudges the selected slider's value, X resets the menu, and a highlight marks the
 * current entry. Showing the section focuses the first skill button one frame later, and teardown
 * hides every highlight.
 */
using System.Collections;
using UnityEngine;
using Assets._OutGame;

public class UISkillsMenuSectionNavigation : UISectionNavigation
{

    private SkillsMenu skillsMenu;
    private int currentSkill = 0;

    /// <summary>
    /// Resolves the SkillsMenu on this GameObject on first access and caches it.
    /// </summary>
    public SkillsMenu SkillsMenu { 
        get 
        {
            if (skillsMenu == null)
                skillsMenu = GetComponent<SkillsMenu>();

            return skillsMenu; 
        } 
    }

    protected override void Deinitialize()
    {
        base.Deinitialize();

        for (int i = 0; i < SkillsMenu.skillHighlights.Count; i++)
        {
            SkillsMenu.skillHighlights[i].IsVisible = false;
        }

    }

    protected override void ShowSection()
    {
        base.ShowSection();

        StartCoroutine(SelectFirstSkill());
    }

    /// <summary>
    /// Waits to the end of the frame and focuses the first splice's button only if the menu is
    /// still visible by then.
    /// </summary>
    private IEnumerator SelectFirstSkill()
    {
        yield return new WaitForEndOfFrame();

        if (SkillsMenu.IsVisible)
            dfGUIManager.SetFocus(SkillsMenu.skillsSplices[0].GetComponent<dfButton>());
    }

    /// <summary>
    /// Wraps around the slider count: with three sliders, Previous from 0 gives 2, and Next from 2
    /// gives 0.
    /// </summary>
    public void PreviousSkill()
    {
        currentSkill--;

        if (currentSkill < 0)
        {
            currentSkill = SkillsMenu.skillSliders.Count -1;
        }
    }

    public void NextSkill()
    {
        currentSkill++;

        if (currentSkill > SkillsMenu.skillSliders.Count - 1)
        {
            currentSkill = 0;
        }
    }

    public override void Update()
    {
        if (!SkillsMenu.IsVisible)
            return;

        if (InputManager.InputType == InputType.Pad)
        {
            // Reset is independent of the stick chain below, which handles at most one direction
            // per frame.
            if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.BUTX))
            {
                SkillsMenu.Reset();
            }

            if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.RIGHTSTICK_LEFT))
            {
                SkillsMenu.skillSliders[currentSkill].Value--;
            }
            else if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.RIGHTSTICK_RIGHT))
            {
                SkillsMenu.skillSliders[currentSkill].Value++;
            }
            else if (InputManager.instance.padController.isPressed(PadController.ControllerButtons.RIGHTSTICK_UP))
            {
                PreviousSkill();
            }
            else if(InputManager.instance.padController.isPressed(PadController.ControllerButtons.RIGHTSTICK_DOWN))
            {
                NextSkill();
            }

            // Refreshed on every pad frame, so only the highlight at currentSkill stays visible.
            for (int i = 0; i < SkillsMenu.skillHighlights.Count; i++)
            {
                SkillsMenu.skillHighlights[i].IsVisible = i == currentSkill;
            }
        }
    }
}
