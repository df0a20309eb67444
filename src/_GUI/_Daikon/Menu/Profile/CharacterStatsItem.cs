using Assets._Common;
using UnityEngine;

namespace _GUI._Daikon.Menu.Profile
{
    /// <summary>
    /// One row of the character menu's stats panel: the label that shows the value of one
    /// statistic (UICharacterMenu.RefreshStats writes it).
    /// </summary>
    public class CharacterStatsItem : MonoBehaviour
    {
        public StatisticType Type;
        public dfLabel ValueLabel;
    }
}
