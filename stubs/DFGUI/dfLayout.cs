// Stand-in for Daikon Forge GUI's dfPanelFlowLayout: lays out the child controls of its control
// in rows, left to right in their order, starting a new row where the next one would pass the
// control's width. Nothing is drawn.
using UnityEngine;

public class dfPanelFlowLayout : MonoBehaviour
{
    public void PerformLayout()
    {
        var panel = GetComponent<dfControl>();
        if (panel == null)
            return;
        float x = 0f, y = 0f, rowHeight = 0f;
        foreach (var child in panel.Controls)
        {
            if (x > 0f && x + child.Width > panel.Width)
            {
                x = 0f;
                y += rowHeight;
                rowHeight = 0f;
            }
            child.RelativePosition = new Vector3(x, y);
            x += child.Width;
            rowHeight = Mathf.Max(rowHeight, child.Height);
        }
    }

    void LateUpdate()
    {
        PerformLayout();
    }
}
