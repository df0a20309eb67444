using UnityEngine;

public partial class Hero
{
    /// <summary>
    /// Ends thief mode once the boost that started it has run out; checked once a second.
    /// </summary>
    private void UpdateThiefMode()
    {
        if (!thiefMode || Time.time - lastThiefModeUp < 1f)
        {
            return;
        }
        lastThiefModeUp = Time.time;
        if (thiefBoost == null || thiefBoost.DeactivationTime < Time.time)
        {
            ThiefMode = false;
        }
    }
}
