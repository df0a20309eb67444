/*
 * Shows or hides this element by input type: with forPad set it is visible only under pad input,
 * otherwise only under any other input, applied once at Start.
 */
using UnityEngine;

using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Service;

using _GUI._Daikon.Core;

public class UIPadDependant : UIElement 
{
	public bool forPad = true;

	protected override void Start ()
	{
		base.Start ();
		
		AdjustToInputType (InputManager.InputType);
	}

	public virtual void AdjustToInputType (InputType type)
	{
		if (type == InputType.Pad)
		{
			if (forPad)
				Control.Show ();
			else
				Control.Hide ();
		}

		else
		{
			if (!forPad)
				Control.Show ();
			else
				Control.Hide ();
		}
	}
}
