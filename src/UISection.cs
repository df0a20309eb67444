/*
 * Records which child control of a section was last selected, for gamepad navigation. While the
 * input type is Pad, the section subscribes to onSelect of every UISectionControl beneath it. A
 * selection stores that control in selectedChild and sets CurrentSection on the nearest ancestor
 * UISectionNavigation to this section's index. Subscriptions are dropped and rebuilt whenever
 * InputManager reports an input type change.
 */
using UnityEngine;

public class UISection : MonoBehaviour 
{
    public UISectionControl selectedChild;
    [HideInInspector]
    public UISectionControl[] sectionControls;
    protected UISectionNavigation sectionNavigation;
	
    private void Awake()
	{
        if (InputManager.InputType == InputType.Pad)
        {
            Initialize();
        }
        InputManager.onInputTypeChanged += OnInputTypeChanged;
	}

    private void OnDestroy()
    {
        Deinitialize();
        InputManager.onInputTypeChanged -= OnInputTypeChanged;
    }

    private void OnInputTypeChanged(InputType type)
    {
        // Unsubscribing first keeps a repeated switch to Pad from hooking the same handlers twice.
        Deinitialize();
        if (type == InputType.Pad)
        {
            Initialize();
        }
    }

    public static UISectionNavigation FindParentNavigation(Transform t)
    {
        // The search starts at the parent, so a navigation component on t's own object is not
        // returned.
        if (t == null || t.parent == null)
        {
            return null;
        }

        UISectionNavigation nav = t.parent.GetComponent<UISectionNavigation>();

        if (nav)
        {
            return nav;
        }
        else
        {
            return FindParentNavigation(t.parent);
        }
    }

    public virtual void Initialize()
    {
        sectionNavigation = FindParentNavigation(transform);

        // The array is a snapshot; controls added later are not hooked until the next Initialize.
        sectionControls = GetComponentsInChildren<UISectionControl>();

        foreach (UISectionControl control in sectionControls)
        {
            control.onSelect += OnControlSelect;
        }
    }

    public virtual void Deinitialize()
    {
        if (sectionControls == null)
        {
            return;
        }

        foreach (UISectionControl control in sectionControls)
        {
            control.onSelect -= OnControlSelect;
        }
    }

    private  void OnControlSelect(dfControl sectionControl)
    {
        if (sectionNavigation)
        {
            sectionNavigation.CurrentSection = sectionNavigation.GetSectionIndex(this);
        }

        selectedChild = sectionControl.GetComponent<UISectionControl>();
    }
}
