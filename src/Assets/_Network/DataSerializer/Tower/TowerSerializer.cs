/*
 * Concrete AttackerSerializer subtype with a public constructor; unlike the hero and minion
 * serializers it does not pass through MoverSerializer.
 */
using Assets._Network.Codes;
using Assets._Network.DataSerializer.Entity;
using Assets.collider;
using UnityEngine;

namespace Assets._Network.DataSerializer.Tower
{
    internal class TowerSerializer : AttackerSerializer
    {
        public TowerSerializer()
        {
            
        }
    }
}
