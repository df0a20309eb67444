/*
 * Moves gamepad focus between the sections of a menu. The sections array holds the sections in
 * order, and currentSection is the index into it. Update fires Next and Previous from configured
 * pad buttons or from Space and Escape; each waits for the end of the frame and then selects the
 * stored selectedChild of the neighbouring section. UISection updates CurrentSection whenever one
 * of its controls is selected, and showing or hiding the menu's control resets it to 0.
 * Initialize, Deinitialize and ShowSection are empty hooks for subclasses, rerun when the input
 * type changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Play;
using _GUI._Daikon.Popup;
using UnityEngine;

public class UISectionNavigation : MonoBehaviour
{
    public event System.Action<dfControl> onMoveToPreviousSection;

    public int CurrentSection
    {
        get { return currentSection; }
        set
        {
            currentSection = value;
        }
    }
    public UISection[] sections;

    public List<PadController.ControllerButtons> PreviousSectionButtonTypes;
    public List<PadController.ControllerButtons> NextSectionButtonTypes;
    public PadController.ControllerButtons DefaultPreviousButtonType = PadController.ControllerButtons.BUTB;
    public PadController.ControllerButtons DefaultNextButtonType = PadController.ControllerButtons.BUTA;

    protected int currentSection;

    private UIMenu menu;
    public UIMenu Menu
    {
        get
        {
            if (menu == null)
            {
                menu = this.GetComponent<UIMenu>();
            }
            return menu;
        }
    }

    /// <summary>
    /// Returns 0 when the section is not in the array, so an unknown section counts as the first
    /// one.
    /// </summary>
    public int GetSectionIndex(UISection section)
    {
        for (int i = 0; i < sections.Length; i++)
        {
            if (section != null && sections != null && sections[i] != null && sections[i].Equals(section))
            {
                return i;
            }
        }

        return 0;
    }

    protected virtual void Awake()
    {
        if (InputManager.InputType == InputType.Pad)
        {
            Initialize();
        }
        InputManager.onInputTypeChanged += OnInputTypeChanged;
    }

    protected virtual void OnDestroy()
    {
        Deinitialize();
        DeinitializeEventHandler();
        InputManager.onInputTypeChanged -= OnInputTypeChanged;
    }

    /// <summary>
    /// Nothing in this class calls this; OnShow and OnHide run only after a caller has subscribed
    /// through it.
    /// </summary>
    public void InitializeEventHandler()
    {
        Menu.Control.ControlShown += OnShow;
        Menu.Control.ControlHidden += OnHide;
    }

    public void DeinitializeEventHandler()
    {
        Menu.Control.ControlShown -= OnShow;
        Menu.Control.ControlHidden -= OnHide;
    }

    protected virtual void Initialize()
    {

    }

    protected virtual void Deinitialize()
    {

    }

    protected virtual void OnInputTypeChanged(InputType type)
    {
        Deinitialize();

        if (type == InputType.Pad)
        {
            // Switching to pad also runs ShowSection, as OnShow does when the menu appears.
            Initialize();
            ShowSection();
        }
    }

    protected virtual void ShowSection()
    {

    }

    protected virtual void OnShow(dfControl control, bool value)
    {
        currentSection = 0;
        if (InputManager.InputType == InputType.Pad)
        {
            ShowSection();
        }
    }

    protected virtual void OnHide(dfControl control, bool value)
    {
        currentSection = 0;
    }

    public virtual void Next()
    {
        if (InputManager.InputType == InputType.Pad)
        {
            StartCoroutine(WaitForNext());
        }
    }

    private IEnumerator WaitForNext()
    {
        // The check runs at the end of the frame. Nothing moves if ControlFocusUsed is set by then
        // or there is no next non-null section; otherwise the flag is set to mark the input as
        // used.
        yield return new WaitForEndOfFrame();

        if ((InputController.ControlFocusUsed == false) && ((currentSection + 1) < sections.Length) && (sections[currentSection + 1] != null))
        {
            sections[++currentSection].selectedChild.Select();
            InputController.ControlFocusUsed = true;
        }
    }

    public virtual void Previous()
    {
        if (InputManager.InputType == InputType.Pad)
        {
            StartCoroutine(WaitForPrevious());
        }
    }

    public virtual void PreviousByKey()
    {
        // Matchmaking is exited even when a dialog is open and the move below is skipped.
        if (UIHeader.instance.CurrentType == UIHeaderType.Matchmaking)
        {
            UIPlayMenu.instance.ExitMatchmaking(true);
        }
        if (UITutorialDialog.instance.IsVisible || UIDialog.instance.IsVisible)
        {
            return;
        }
        Previous();
    }

    private IEnumerator WaitForPrevious()
    {
        yield return new WaitForEndOfFrame();

        if ((InputController.ControlFocusUsed == false) && ((currentSection - 1) >= 0) && (sections[currentSection - 1] != null))
        {
            sections[--currentSection].selectedChild.Select();
            InputController.ControlFocusUsed = true;
            if (onMoveToPreviousSection != null)
            {
                // After the decrement, currentSection + 1 is the section just left, so listeners
                // receive the control that had focus there.
                onMoveToPreviousSection(sections[currentSection + 1].selectedChild.Control);
            }
        }
    }

    public virtual void Update()
    {
    	if(!Menu.IsVisible) return;

        if (InputManager.InputType == InputType.Pad)
        {
            if (IsPreviousButtonPressed())
            {
                PreviousByKey();
            }

            if (IsNextButtonPressed())
            {
                Next();
            }
        }
    }

    private bool IsPreviousButtonPressed()
    {
        // Configured buttons are checked first, then Escape, and the default button counts only
        // when no list is configured. For example, with an empty list, both Escape and the default
        // button (BUTB unless changed) return true.
        foreach (PadController.ControllerButtons type in PreviousSectionButtonTypes)
        {
            if (Singleton<InputManager>.instance.padController.isPressed(type))
            {
                return true;
            }
        }

		if(Input.GetKeyDown(KeyCode.Escape))
        {
            return true;
        }
        
        if (PreviousSectionButtonTypes == null || PreviousSectionButtonTypes.Count <= 0)
        {
            return Singleton<InputManager>.instance.padController.isPressed(DefaultPreviousButtonType);
        }

        return false;
    }

    private bool IsNextButtonPressed()
    {
        foreach (PadController.ControllerButtons type in NextSectionButtonTypes)
        {
            if (Singleton<InputManager>.instance.padController.isPressed(type))
            {
                return true;
            }
        }

		// Space mirrors Escape above; DefaultNextButtonType, BUTA unless changed, is used only
		// when NextSectionButtonTypes is empty.
		if(Input.GetKeyDown(KeyCode.Space))
        {
            return true;
        }

        if (NextSectionButtonTypes == null || NextSectionButtonTypes.Count <= 0)
        {
            return Singleton<InputManager>.instance.padController.isPressed(DefaultNextButtonType);
        }

        return false;
    }
}
