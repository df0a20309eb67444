/*
 * Abstract root of the serializer hierarchy: the base, attacker, mover, tower, healing tower, hero
 * and minion serializers all derive from it, and its protected constructor allows construction
 * only through them.
 */
using Assets._Client;
using Assets._Network.DataSerializer.Base;
using Assets._Network.DataSerializer.HealingTower;
using Assets._Network.DataSerializer.Hero;
using Assets._Network.DataSerializer.Minion;
using Assets._Network.DataSerializer.Tower;
using Assets.entities;
using Assets.entities.characters;
using ExitGames.Client.Photon;

namespace Assets._Network.DataSerializer.Entity
{
    internal abstract class EntitySerializer
    {
        protected EntitySerializer()
        {
        }
    }
}
