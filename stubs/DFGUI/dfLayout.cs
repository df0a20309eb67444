// Stand-in for Daikon Forge GUI's dfPanelFlowLayout: a layout component; nothing is laid out.
using UnityEngine;

public class dfPanelFlowLayout : MonoBehaviour
{
    public void PerformLayout()
    {
    }
}
