/*
 * Shows the control only when the input type agrees with forPad and the linked tutorial dialog's
 * type equals dialogType; every other combination hides it.
 */
using _GUI._Daikon.Popup;

public class UITutorialPadDependant : UIPadDependant
{
    public DialogType dialogType;
    public UITutorialDialog tutorialDialog;

    /// <summary>
    /// Both input branches apply the same dialog-type check and differ only in which forPad value
    /// they require.
    /// </summary>
    public override void AdjustToInputType(InputType type)
    {
        if (type == InputType.Pad)
        {
            if (forPad && tutorialDialog.dialogType == dialogType)
            {
                Control.Show();
            }
            else
            {
                Control.Hide();
            }
        }
        else
        {
            if (!forPad && tutorialDialog.dialogType == dialogType)
            {
                Control.Show();
            }
            else
            {
                Control.Hide();
            } 
        }
    }
}
