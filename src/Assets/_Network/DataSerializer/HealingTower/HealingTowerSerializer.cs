/*
 * Concrete AttackerSerializer subtype with a public constructor, so it can be instantiated
 * directly.
 */
using Assets._Network.DataSerializer.Entity;

namespace Assets._Network.DataSerializer.HealingTower
{
    internal class HealingTowerSerializer : AttackerSerializer
    {
        public HealingTowerSerializer()
        {
            
        }
    }
}
