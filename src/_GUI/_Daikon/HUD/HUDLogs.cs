/*
 * Kill feed. The element registers with the entity manager's death callback. For each hero death
 * it adds a row to the scroll panel showing the killer's and the victim's icons. The row prefab
 * depends on the killer's team relative to the local hero's team.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    public class HUDLogs : HUDElement
    {
        public GameObject blueKillLogPrefab;
        public GameObject redKillLogPrefab;
        public GameObject neutralKillLogPrefab;
        private dfScrollPanel scrollpanel;

        protected override void Awake()
        {
            base.Awake();
            Singleton<EntityManager>.instance.NotifyAboutDeathCallback += OnScore;
            scrollpanel = GetComponent<dfScrollPanel>();
        }

        private void OnScore(IEntityControllable target, IAttackerControllable attacker, IEnumerable<HitInfo> assisters)
        {
            // Assisters are dropped here; only the victim and the killer reach the row.
            StartCoroutine(OnScoreCoroutine(target, attacker));
        }
        private IEnumerator OnScoreCoroutine(IEntityControllable target, IAttackerControllable attacker)
        {
            // The delay runs before the hero check, so a non-hero death still waits 0.05 s before
            // it is discarded.
            yield return new WaitForSeconds(0.05f);
            if (target.EntityType != EType.Hero)
            {
                yield break;
            }
            dfPanel logItem;
            // A killer on any team other than West or East gets the neutral row. Otherwise
            // blueKillLogPrefab marks a killer on the local hero's team and redKillLogPrefab any
            // other killer.
            if (attacker.EntityTeam == Team.West || attacker.EntityTeam == Team.East)
            {
                if (Singleton<PlayerManager>.instance.LocalHeroTeam == attacker.EntityTeam)
                {
                    logItem = scrollpanel.AddPrefab(blueKillLogPrefab) as dfPanel;
                }
                else
                {
                    logItem = scrollpanel.AddPrefab(redKillLogPrefab) as dfPanel;
                }
            }
            else
            {
                logItem = scrollpanel.AddPrefab(neutralKillLogPrefab) as dfPanel;
            }
            var logHudItem = logItem.GetComponent<Item.LogHUDItem>();
            logHudItem.Init(attacker.Icon, target.Icon);
        }
    }
}
