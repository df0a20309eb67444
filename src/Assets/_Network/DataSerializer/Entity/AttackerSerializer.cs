/*
 * Abstract EntitySerializer subtype; its protected constructor lets only subclasses instantiate
 * it.
 */
using Assets._Network.Codes;
using UnityEngine;

namespace Assets._Network.DataSerializer.Entity
{
    internal abstract class AttackerSerializer : EntitySerializer
    {
        protected AttackerSerializer()
        {

        }
    }
}
