/*
 * Drives the settings menu with a gamepad; its Update replaces the base class's section switching.
 * The screen is split into a left panel of sliders and a right panel of language flags. Up and
 * down walk the sliders and left and right change them; the right shoulder or trigger enters the
 * flag panel and the left ones leave it. currentSetting indexes both settingSliders and
 * settingHighlights, and only the highlight at that index is shown, so -1 hides them all. When the
 * menu is visible at selection time, Android starts the walk at index 1 instead of 0.
 */
using System.Collections;
using System.Linq;
using _GUI._Daikon.Menu;
using UnityEngine;

public class UISettingsMenuSectionNavigation : UISectionNavigation
{
    private enum SelectedPanel
    {
        LEFT,
        RIGHT
    }

    private UISettingsMenu settingsMenu;

    public UISettingsMenu SettingsMenu
    {
        get
        {
            if (settingsMenu == null)
            {
                settingsMenu = GetComponent<UISettingsMenu>();
            }
            return settingsMenu;
        }
    }

    private int currentSetting = 0;
    private int startSetting = 0;
    private SelectedPanel selectedPanel = SelectedPanel.LEFT;

    protected override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < SettingsMenu.settingHighlights.Count; i++)
        {
            SettingsMenu.settingHighlights[i].IsVisible = false;
        }
    }

    protected override void Deinitialize()
    {
        base.Deinitialize();

        for (int i = 0; i < SettingsMenu.settingHighlights.Count; i++)
        {
            SettingsMenu.settingHighlights[i].IsVisible = false;
        }
    }

    protected override void ShowSection()
    {
        base.ShowSection();

        StartCoroutine(SelectFirstSetting());
    }

    IEnumerator SelectFirstSetting()
    {
        // Focus is set after this frame ends. If the menu is hidden by then, only currentSetting
        // and selectedPanel are reset.
        yield return new WaitForEndOfFrame();

        // On Android focus goes to screenSlider and index 0 is left out of the walk; elsewhere the
        // walk starts at qualitySlider, index 0.
        if (SettingsMenu.IsVisible)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                dfGUIManager.SetFocus(SettingsMenu.screenSlider);
                startSetting = 1;
            }
            else
            {
                dfGUIManager.SetFocus(SettingsMenu.qualitySlider);
                startSetting = 0;
            }
        }
        selectedPanel = SelectedPanel.LEFT;
        currentSetting = startSetting;
    }

    public void PreviousSetting()
    {
        // Wraps within startSetting to Count-1: with four sliders and startSetting 1, going up
        // from 1 lands on 3.
        currentSetting--;
        if (currentSetting < startSetting)
        {
            currentSetting = SettingsMenu.settingSliders.Count - 1;
        }
    }

    public void NextSetting()
    {
        // Going down past the last slider returns to startSetting, e.g. from 3 back to 1 with four
        // sliders on Android.
        currentSetting++;
        if (currentSetting > (SettingsMenu.settingSliders.Count - 1))
        {
            currentSetting = startSetting;
        }
    }

    public override void Update()
    {
        // This reads the SettingsMenu property, which fills the settingsMenu field used directly
        // below. Nothing is handled while a CalibrationManager exists. base.Update is not called,
        // so the base class's Next and Previous are not triggered from here.
        if (SettingsMenu.IsVisible == false || CalibrationManager.instance != null)
        {
            return;
        }
        if (InputManager.InputType == InputType.Pad)
        {
            if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LB) ||
                Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LTRIGGER))
            {
                // Returning to the left panel restarts at the first slider; focus goes to
                // qualitySlider, or to musicSlider when the quality slider is hidden.
                currentSetting = startSetting;
                selectedPanel = SelectedPanel.LEFT;
                if (settingsMenu.qualitySlider.IsVisible)
                {
                    dfGUIManager.SetFocus(settingsMenu.qualitySlider);
                }
                else if (settingsMenu.musicSlider.IsVisible)
                {
                    dfGUIManager.SetFocus(settingsMenu.musicSlider);
                }

                settingsMenu.selectedFlagItem.DeHighlight();
                
            }
            else if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RB) ||
                     Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RTRIGGER))
            {
                // The match is by reference, so lang is null when selectedFlagItem is not among
                // the current flagItems, and the right panel is then not entered.
                var lang = settingsMenu.flagItems.FirstOrDefault(a => a == settingsMenu.selectedFlagItem);
                if (lang != null)
                {
                    dfGUIManager.SetFocus(lang.Control);
                    lang.Select();
                    lang.Highlight();

                    selectedPanel = SelectedPanel.RIGHT;

                    // -1 matches no highlight index, so the loop below hides every slider
                    // highlight.
                    currentSetting = -1;
                }

            }

            switch (selectedPanel)
            {
                case SelectedPanel.LEFT:
                    LeftSettingsControl();
                    break;
                case SelectedPanel.RIGHT:
                    RightSettingsControl();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            // Runs every frame in pad mode, so the visible highlight follows currentSetting.
            for (int i = 0; i < SettingsMenu.settingHighlights.Count; i++)
            {
                SettingsMenu.settingHighlights[i].IsVisible = i == currentSetting;
            }

            //Apply
            if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BUTA))
            {
                // ApplySettings runs only if ControlFocusUsed is still false; setting it keeps
                // other code that checks the same flag from acting on the same press.
                if (InputController.ControlFocusUsed == false)
                {
                    InputController.ControlFocusUsed = true;
                    SettingsMenu.ApplySettings();
                }
            }

			if(Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.BUTY))
			{
				// Over the menu, which CalibrationManager suspends and resumes when it closes.
				Application.LoadLevelAdditive("calibration");				
			}
        }
    }

    private void RightSettingsControl()
    {
        
    }

    /// <summary>
    /// Left and right are checked before up and down, and only one action is handled per frame.
    /// </summary>
    private void LeftSettingsControl()
    {
        if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LEFT) ||
            Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LEFTSTICK_LEFT))
        {
            // qualitySlider moves in whole steps, matching the int cast UISettingsMenu applies to
            // it; every other slider moves by 0.1.
            if (SettingsMenu.settingSliders[currentSetting].Equals(SettingsMenu.qualitySlider))
            {
                SettingsMenu.settingSliders[currentSetting].Value -= 1;
            }
            else
            {
                SettingsMenu.settingSliders[currentSetting].Value -= 0.1f;
            }
        }
        else if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.RIGHT) ||
                 Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LEFTSTICK_RIGHT))
        {
            if (SettingsMenu.settingSliders[currentSetting].Equals(SettingsMenu.qualitySlider))
            {
                SettingsMenu.settingSliders[currentSetting].Value += 1;
            }
            else
            {
                SettingsMenu.settingSliders[currentSetting].Value += 0.1f;
            }
        }
        else if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.UP) ||
                 Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LEFTSTICK_UP))
        {
            PreviousSetting();
        }
        else if (Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.DOWN) ||
                 Singleton<InputManager>.instance.padController.isPressed(PadController.ControllerButtons.LEFTSTICK_DOWN))
        {
            NextSetting();
        }
    }
}
