/*
 * Gives banshee sister spawns a despawn check: the spawn cannot stay alive once it is over 7 units
 * from its owner or its target has died.
 */
using System;
using Assets._AI;
using Assets._Controllable.BasicEntity;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets._AI.Actions
{
    class BansheeSistersActions : SimpleSpawnActions
    {
        public BansheeSistersActions()
        {
        }

        public override void Initialize(IEntityControllable entity)
        {
            base.Initialize(entity);
        }


        public bool CannotStayAlive()
        {
            // 49 is the squared distance, so this means 7 units without taking a square root.
            bool result = (Spawn.Position - Owner.Position).sqrMagnitude > 49 ||
                (!(((BansheeSister)Spawn.LocalEntity).IsTargetAlive));
            return result;
        }




    }
}
