using System;
using Assets._Common;

namespace Assets._OutGame
{
    /// <summary>
    /// A prefix or suffix an equipment item can roll, with the stat it adds per level.
    /// </summary>
    [Serializable]
    public class EquipmentItemModifier
    {
        public string ModifierDefId { get; set; }
        public string Name { get; set; }
        public bool IsPercentageValue { get; set; }
        public Statistic PerLevelStatistic { get; set; }
    }
}
