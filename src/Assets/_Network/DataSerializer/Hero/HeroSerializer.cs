/*
 * Concrete MoverSerializer subtype whose public constructor makes it instantiable directly.
 */
using Assets._Network.DataSerializer.Entity;
using UnityEngine;

namespace Assets._Network.DataSerializer.Hero
{
    internal class HeroSerializer : MoverSerializer
    {
        public HeroSerializer()
        {
            
        }
    }
}
