/*
 * Global registry of per-prefab pools keyed by name. TakeOne looks a pool up by the prefab's
 * object name and falls back to plain Instantiate. PutBack looks it up by the instance's
 * EntityName and destroys the object when no pool matches, so an instance returns to a pool only
 * when its EntityName equals a registered name.
 */
using System.Collections.Generic;
using Assets._Controllable;
using Assets._Manager.EntityPool;
using UnityEngine;
using BasicEntity = Assets._Controllable.BasicEntity;

public class PoolForEnTities:PersistentSingleton<PoolForEnTities>,IPoolsEntity
{
   private Dictionary<string, IPoolsEntity> pools=new Dictionary<string, IPoolsEntity>();

   public BasicEntity.Entity TakeOne(BasicEntity.Entity prefab)
   {
      IPoolsEntity p;
      if (pools.TryGetValue(prefab.name, out p))
      {
         // A pooled instance is reactivated only when the prefab itself is active, so inactive
         // prefabs yield inactive instances. Either way it is detached from the pool's transform.
         var pooled=p.TakeOne(prefab);
         if (prefab.gameObject.activeSelf)
         {
            if (!pooled.Active || !pooled.gameObject.activeSelf)
            {
               pooled.Active = true;
               
            }
         }
         pooled.transform.parent = null;
         return pooled;
      }
      return Instantiate(prefab) as BasicEntity.Entity;
   }

   public void PutBack(BasicEntity.Entity entityInstance)
   {
      IPoolsEntity p;
      if (pools.TryGetValue(entityInstance.EntityName, out p))
      {
         if (entityInstance.Active)
         {
            entityInstance.Active = false;
         }
         // Deactivated and reparented under this object before it is stored.
         entityInstance.transform.parent = transform;
         p.PutBack(entityInstance);
      }
      else
      {
         // No pool matches, so the object is destroyed immediately instead of at the end of the
         // frame.
         DestroyImmediate(entityInstance.gameObject);
      }
   }

   public void RegisterPool(IPoolsEntity pool, string entityName)
   {
      // A later registration under the same name replaces the earlier pool.
      pools[entityName] = pool;
   }
}
