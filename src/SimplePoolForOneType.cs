/*
 * Basic pool for one prefab. Instances sit on a stack and are taken last-in first-out, with a new
 * instance created only when the stack is empty. Start registers the pool with PoolForEnTities
 * under prefabName, and that registry handles activation and parenting.
 */
using Assets._Controllable;

using Assets._Manager.EntityPool;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class SimplePoolForOneType : MyMonoBehaviour, IPoolsEntity
{
   [ContextMenuItem("Show stack", "LogStack")]
   protected Assets._Controllable.BasicEntity.Entity prefab;
    public string prefabName;

   protected Stack<Assets._Controllable.BasicEntity.Entity> pool=new Stack<Assets._Controllable.BasicEntity.Entity>();

   protected void Start()
   {
      PersistentSingleton<PoolForEnTities>.instance.RegisterPool(this, prefabName);
   }

   /// <summary>
   /// The prefab argument is used only when the stack is empty; popped instances are returned as
   /// they are.
   /// </summary>
   public Assets._Controllable.BasicEntity.Entity TakeOne(Assets._Controllable.BasicEntity.Entity prefab)
   {
      if (pool.Count > 0)
      {
         return pool.Pop();
      }
      return Instantiate(prefab) as Assets._Controllable.BasicEntity.Entity;
   }

   public void PutBack(Assets._Controllable.BasicEntity.Entity entityInstance)
   {
      // Pushes without checking for duplicates, so callers must not return the same instance
      // twice.
      pool.Push(entityInstance);
   }

   /// <summary>
   /// Context-menu action that logs the pool size and one entry for each stored entity.
   /// </summary>
   protected void LogStack()
   {
      Debug.Log(pool.Count + " items in pool");
      foreach (var e in pool)
      {
         Debug.Log("Herro",e);
      }
   }
}
