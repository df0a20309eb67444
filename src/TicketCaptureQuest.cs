/*
 * Awake fills both counts. Start hooks OnDeath to EntityManager's death callback, and OnDestroy
 * unhooks it. Each hero death lowers its team's count and raises that team's drop event. When the
 * count reaches zero, GameManager is asked to show the other team as winner.
 */
using System;
using System.Collections.Generic;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Capture-the-flag rules: each team starts with startTickets and loses one for every death of
/// one of its heroes. A team left with no tickets loses the game. Every client counts the same
/// deaths, so the counts agree without being sent.
/// </summary>
public class TicketCaptureQuest : MonoBehaviour
{
    public int startTickets = 10;

    public event Action OnWestTeamTicketDrop;
    public event Action OnEastTeamTicketDrop;

    private int westTicketsCount;
    private int eastTicketsCount;
    /// <summary>
    /// Keeps OnDestroy from unhooking when Start never hooked, for example when EntityManager was
    /// missing at Start.
    /// </summary>
    private bool subscribed = false;

    public int WestTicketsCount
    {
        get { return westTicketsCount; }
    }

    public int EastTicketsCount
    {
        get { return eastTicketsCount; }
    }

    private void Awake()
    {
        // Set in Awake, so the counts are full before Start hooks the death callback.
        westTicketsCount = startTickets;
        eastTicketsCount = startTickets;
    }

    private void Start()
    {
        if (EntityManager.instance != null)
        {
            Singleton<EntityManager>.instance.NotifyAboutDeathCallback += OnDeath;
            subscribed = true;
        }
    }

    private void OnDestroy()
    {
        if (subscribed && EntityManager.instance != null)
        {
            Singleton<EntityManager>.instance.NotifyAboutDeathCallback -= OnDeath;
        }
    }

    private void OnDeath(IEntityControllable target, IAttackerControllable attacker, IEnumerable<HitInfo> assisters)
    {
        // Only hero deaths count. Deaths of other entity types, and heroes on a team other than
        // West or East, change nothing.
        if (target == null || target.EntityType != EType.Hero)
        {
            return;
        }
        if (target.EntityTeam == Team.West)
        {
            westTicketsCount--;
            // Raised before the end check, so listeners see the final drop as well.
            if (OnWestTeamTicketDrop != null)
            {
                OnWestTeamTicketDrop();
            }
            // With startTickets 10, the tenth West hero death brings the count from 1 to 0 and
            // East wins. Later deaths push it below zero, so the exact-zero test finishes the game
            // only once.
            if (westTicketsCount == 0)
            {
                FinishGame(Team.East);
            }
        }
        else if (target.EntityTeam == Team.East)
        {
            eastTicketsCount--;
            if (OnEastTeamTicketDrop != null)
            {
                OnEastTeamTicketDrop();
            }
            if (eastTicketsCount == 0)
            {
                FinishGame(Team.West);
            }
        }
    }

    private void FinishGame(Team winner)
    {
        // Without a GameManager, the game does not end at zero.
        if (Assets.game.GameManager.instance != null)
        {
            Singleton<Assets.game.GameManager>.instance.ShowWinner(winner);
        }
    }
}
