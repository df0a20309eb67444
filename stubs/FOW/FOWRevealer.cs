// Stand-in for the Fog of War asset's FOWRevealer (Tasharen Fog of War, as customised by the game): uncovers the fog within range of its object while enabled.
using UnityEngine;

public class FOWRevealer : MonoBehaviour
{
    /// <summary>Inner (x) and outer (y) radius of the revealed area.</summary>
    public Vector2 range = new Vector2(2f, 30f);
    public FOWSystem.LOSChecks lineOfSightCheck = FOWSystem.LOSChecks.None;
    public bool isActive = true;
    /// <summary>Set for revealers whose area needs refreshing only now and then.</summary>
    public bool isRareryRefreshed;

    void OnEnable()
    {
        FOWSystem.AddRevealer(this);
    }

    void OnDisable()
    {
        FOWSystem.RemoveRevealer(this);
    }
}
