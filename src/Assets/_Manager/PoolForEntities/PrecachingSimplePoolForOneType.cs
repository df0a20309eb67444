/*
 * Pool that fills itself with a set number of inactive instances of one prefab. Start registers
 * the pool through the base class. It then precaches at once if the map is loaded and SpawnManager
 * already has the prefab; otherwise it subscribes to onEntityLoaded and precaches when an entity
 * named prefabName arrives. OnDestroy removes that subscription.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Others.Interfaces;
using Assets.maps;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Manager.PoolForEntities
{
   class PrecachingSimplePoolForOneType: SimplePoolForOneType
   {
      public int noPrecachedEntities = 2;

      private void Start()
      {
         // Registers this pool with PoolForEnTities before any precaching starts.
         base.Start();
         if (Singleton<MapManager>.instance.IsMapLoaded)
         {
            prefab = Singleton<SpawnManager>.instance.GetSpawnPrefab(prefabName);
            if (prefab != null)
            {
               PutSpawnsOnStack();
               return;
            }
            
         }
         // Also reached when the map is loaded but the prefab is not available yet.
         Singleton<SpawnManager>.instance.onEntityLoaded += OnEntityLoaded;
         
      }

      private void OnEntityLoaded(Entity entity)
      {
         if (entity.name == prefabName)
         {
            prefab = entity;
            PutSpawnsOnStack();
         }
      }

      protected virtual void PutSpawnsOnStack()
      {
         StartCoroutine(PutSpawnsOnStackCoroutine());
      }

      private IEnumerator PutSpawnsOnStackCoroutine()
      {
         // Random.value lies between 0 and 1, so each pool starts after a different delay of up to
         // one second.
         yield return new WaitForSeconds(Random.value);
         for (int i = 0; i < noPrecachedEntities; i++)
         {
            var e=PrecacheSpawn();
            yield return null;
         }
      }

      /// <summary>
      /// Instantiates the prefab, deactivates it if needed, parents it under the pool, pushes it
      /// onto the stack, then prewarms it.
      /// </summary>
      protected Entity PrecacheSpawn()
      {
         var e = Instantiate(prefab) as Entity;
         if (e.gameObject.activeSelf)
         {
            e.gameObject.SetActive(false);
         }
         e.transform.parent = transform;
         pool.Push(e);
         PrewarmEntity(e);
         return e;
      }

      protected static void PrewarmEntity(Entity e)
      {
         // true includes inactive children, which matters because the entity was just deactivated.
         var components = e.gameObject.GetComponentsInChildren<MonoBehaviour>(true);
         foreach (var monoBehaviour in components)
         {
            var prew = monoBehaviour as IPrewarmable;
            if (prew != null)
            {
               prew.Prewarm();
            }
         }
      }

      void OnDestroy()
      {
         // SpawnManager may already be gone during teardown, hence the check before unsubscribing.
         if (Singleton<SpawnManager>.instance != null)
         {
            Singleton<SpawnManager>.instance.onEntityLoaded -= OnEntityLoaded;
         }
      }
   }
}
