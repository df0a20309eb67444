/*
 * Wraps a Tower in the behaviour inherited from AttackerSender and keeps a typed reference to it,
 * adding no members of its own.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controllable.Tower;
using Assets._Debug;
using Assets._Network.Codes;
using Assets._Network.Sender.BasicEntity;

// ReSharper disable once CheckNamespace
namespace Assets._Network.Sender.Tower
{
    internal class TowerSender : AttackerSender, ITowerControllable
    {
        private readonly Assets._Controllable.Tower.Tower tower;
        public TowerSender(Assets._Controllable.Tower.Tower entity) : base(entity)
        {
            tower = entity;
        }
    }
}
