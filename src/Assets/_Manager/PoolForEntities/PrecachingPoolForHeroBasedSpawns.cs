/*
 * Sizes a precache by hero. The spawn count is noPrecachedEntities multiplied by the number of
 * starting players whose character name contains heroName, ignoring case. That many entities are
 * then created one per frame, with no initial random delay, so PlayersInRoomOnStart must already
 * be set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Controllable;
using UnityEngine;

namespace Assets._Manager.PoolForEntities
{
   class PrecachingPoolForHeroBasedSpawns:PrecachingSimplePoolForOneType
   {
      [ContextMenuItem("Show stack", "LogStack")]
      [Header("Total number of precached spawns is noPrecachedEntities multiplied by number of according heroes.")]
      public string heroName;

      protected override void PutSpawnsOnStack()
      {
         var num = HowManySpawnsShouldBePrepared();
         StartCoroutine(PutSpawnsOnStackCoroutine(num));


      }

      private IEnumerator PutSpawnsOnStackCoroutine(int howManySpawns)
      {
         for (int i = 0; i < howManySpawns; i++)
         {
            PrecacheSpawn();
            yield return null;
         }
      }

      private int HowManySpawnsShouldBePrepared()
      {
         var num =
            Singleton<PlayerManager>.instance.PlayersInRoomOnStart.Count(
               p => p.CharacterName.Contains(heroName, StringComparison.OrdinalIgnoreCase));
         // Example: noPrecachedEntities 2 and three starting players on a matching character give
         // six spawns; no match gives zero.
         return num*noPrecachedEntities;
      }
   }
}
