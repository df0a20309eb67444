/*
 * Lets a healing tower be driven and replicated through the attacker sender base and the attacker,
 * entity and healing-tower controllable interfaces. It adds nothing beyond its constructor.
 */
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable.HealingTower;
using Assets._Network.Sender.BasicEntity;
using UnityEngine;
using EventCode = Assets._Network.Codes.EventCode;
using HealingTower = Assets._Controllable.HealingTower.HealingTower;

namespace Assets._Network.Sender.HealingTower
{
    internal class HealingTowerSender : AttackerSender, IAttackerControllable,
        IEntityControllable, IHealingTowerControllable
    {
        private Assets._Controllable.HealingTower.HealingTower tower;

        #region Initialization

        /// <summary>
        /// Intiialize tower sender
        /// </summary>
        /// <param name="entity">tower to initialize with</param>
        public HealingTowerSender(Assets._Controllable.HealingTower.HealingTower entity)
            : base(entity)
        {
            // Keeps the tower typed as HealingTower; the base receives the same object.
            tower = entity;
        }

        #endregion
    }
}
