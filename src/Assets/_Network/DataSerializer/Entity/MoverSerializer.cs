/*
 * Abstract AttackerSerializer subtype that the hero and minion serializers extend; only subclasses
 * can construct it.
 */
using Assets._Network.Codes;
using Assets.entities.characters;
using ModestTree;
using UnityEngine;

namespace Assets._Network.DataSerializer.Entity
{
    internal abstract class MoverSerializer : AttackerSerializer
    {
        protected MoverSerializer()
        {
            
        }
    }
}
