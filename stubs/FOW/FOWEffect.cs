// Stand-in for the Fog of War asset's FOWEffect (Tasharen Fog of War): the camera effect's fog colours; nothing is drawn.
using UnityEngine;

public class FOWEffect : MonoBehaviour
{
    public Color unexploredColor = new Color(0.05f, 0.05f, 0.05f, 1f);
    public Color exploredColor = new Color(0.2f, 0.2f, 0.2f, 1f);
}
