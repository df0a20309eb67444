/*
 * Shows the circle sprite while this menu button is highlighted and hides it otherwise, checking
 * on every Update.
 */
using _GUI._Daikon.Core;
using UnityEngine;

public class UIPlayMenuButton : UIMenuButton
{
	public dfSprite circleSprite;

	#region Class life cycle functions

	protected override void Update()
	{
		base.Update();

		// Touch input uses the selected state; any other input uses keyboard focus or mouse-over.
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

	#endregion

	/// <summary>
	/// Shows circle image
	/// </summary>
	public void ShowCircle()
	{
		circleSprite.Show();
	}

	/// <summary>
	/// Hides circle image
	/// </summary>
	public void HideCircle()
	{
		circleSprite.Hide();
	}
}
