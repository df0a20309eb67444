/*
 * Keeps two bag controls just outside the left and right edges of this element's control,
 * repositioning them each time the control is shown.
 */
using UnityEngine;
using _GUI._Daikon.Core;

public class ProficiencyLabelBagsPlacement : UIElement
{
    public dfControl bagLeft;
    public dfControl bagRight;
    public float offset;

    protected override void Start()
    {
        base.Start();

        Control.ControlShown += HandleControlShown;
    }

    private void HandleControlShown(dfControl control, bool value)
    {
        // E.g. offset 10 and bag width 40 put the left bag at x -50, so its right edge sits 10
        // left of the control.
        bagLeft.Position = new Vector3(-offset - bagLeft.Size.x, bagLeft.Position.y, bagLeft.Position.z);
        bagRight.Position = new Vector3(Control.Size.x + offset, bagRight.Position.y, bagRight.Position.z);
    }

    private void OnDestroy()
    {
        Control.ControlShown -= HandleControlShown;
    }

}
