/*
 * A selectable play-menu option backed by a checkbox. Pressing the button checks the box, and the
 * check change calls Select or Deselect, which switch the button's sprites between the pressed
 * sprite and the sprite stored by Initialize. Update shows the circle sprite when the option is
 * selected on touch input, or on focus or mouse-over for other input.
 */
using System;
using _GUI._Daikon.Core;
using UnityEngine;

[Serializable]
public class UIPlayMenuOptionButton : UIButton, IComparable<UIPlayMenuOptionButton>
{
	#region Class properties

	public dfSprite circleSprite;

	public dfCheckbox checkbox;

	private string defaultSprite;

	#endregion

	#region Class life cycle function

	protected override void Update()
	{
		base.Update();

		if (InputManager.InputType == InputType.Touch)
		{
			if (IsSelected)
				ShowCircle();
			else
				HideCircle();
		}
		else if (Control.ContainsFocus || Control.ContainsMouse)
			ShowCircle();
		else
			HideCircle();
	}

	public override void Initialize()
	{
		base.Initialize();
		// This must be read before the next line runs. Select overwrites BackgroundSprite with the
		// pressed sprite, and Deselect would then restore that instead of the original.
		defaultSprite = button.BackgroundSprite;
		CheckboxOnCheckChanged(null, checkbox.IsChecked);
	}

	private void OnEnable()
	{
		if (button == null)
        {
            button = GetComponent<dfButton>();
        }
        button.MouseDown += OnMouseDown;
        checkbox.CheckChanged += CheckboxOnCheckChanged;
	}

    private void OnDisable()
    {
        button.MouseDown -= OnMouseDown;
        checkbox.CheckChanged -= CheckboxOnCheckChanged;
    }

    protected void OnMouseDown(dfControl control, dfMouseEventArgs args)
    {
        // Mouse down only sets the box to checked and never clears it.
        checkbox.IsChecked = true;
    }

    private void CheckboxOnCheckChanged(dfControl control, bool value)
    {
        if (value)
        {
            Select();
        }
        else
        {
            Deselect();
        }
    }

    #endregion

    public void Select()
	{
        IsSelected = true;
        // All three sprites get the pressed sprite, so hovering or focusing leaves the look
        // unchanged while the option is selected.
        button.BackgroundSprite = button.PressedSprite;
        button.HoverSprite = button.PressedSprite;
        button.FocusSprite = button.PressedSprite;
    }

	public void Deselect()
	{
		IsSelected = false;
	    button.BackgroundSprite = defaultSprite;
	    button.HoverSprite = defaultSprite;
	    button.FocusSprite = defaultSprite;
    }

	public void ShowCircle()
	{
		circleSprite.Show();
	}

	public void HideCircle()
	{
		circleSprite.Hide();
	}

	public int CompareTo(UIPlayMenuOptionButton other)
	{
		return Control.RenderOrder.CompareTo(other.Control.RenderOrder);
	}
}
