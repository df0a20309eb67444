/*
 * Points selectedChild at the section control under the chosen champion button.
 */
using UnityEngine;

public class UIShopSection : UISection 
{
    public void ChampionChanged(dfControl championButton)
    {
        selectedChild = championButton.GetComponentInChildren<UISectionControl>();
    }
}
