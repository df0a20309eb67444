// Stand-in for Daikon Forge GUI's dfPanel and dfScrollPanel: containers of controls; a scroll
// panel keeps its scroll position. Nothing is drawn.
using UnityEngine;

public class dfPanel : dfControl
{
}

public class dfScrollPanel : dfControl
{
    [SerializeField] Vector2 scrollPosition;

    public Vector2 ScrollPosition
    {
        get { return scrollPosition; }
        set { scrollPosition = value; }
    }

    // Galmetec's addition: scrolls so the child control at that index is at the start.
    public void MoveToIndex(int index)
    {
        var controls = Controls;
        if (index >= 0 && index < controls.Count)
            ScrollPosition = new Vector2(controls[index].RelativePosition.x, controls[index].RelativePosition.y);
    }
}
