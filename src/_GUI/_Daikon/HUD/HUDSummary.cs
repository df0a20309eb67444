/*
 * Shows a two-team summary of the heroes in the match, with one HUDSummaryPlayerItem row per
 * player slot. The team lists are filled once, either by the game-start event or by the first
 * throttled Update while visible, and isInited stops Update from filling them again. Rows are
 * refreshed every half second while the panel is visible and each time it is shown.
 */
using Assets._Client;
using Assets._Common;
using Assets._Daikon._System;
using Assets._GUI._Daikon;
using _GUI._Daikon.Item;
using Assets._GUI.HUD.Menus;
using Assets._Manager;
using Assets.game;
using System.Collections.Generic;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
  public class HUDSummary : HUDElement
  {
    public List<HUDSummaryPlayerItem> westTeam;
    public List<HUDSummaryPlayerItem> eastTeam;
    public dfPanel westTeamPanel;
    public dfPanel eastTeamPanel;
    public dfButton exitButton;

    List<IHeroControllable> enemyTeam;
    List<IHeroControllable> playerTeam;
    List<IPlayer> playersInRoom;

    bool isInited;

    float nextEntityListUpdate = 0f;
    const float updateInterval = 0.5f;

    protected override void Start()
    {
      enemyTeam = new List<IHeroControllable>();
      playerTeam = new List<IHeroControllable>();
      playersInRoom = new List<IPlayer>();

      // Removed again in OnDestroy, which skips the removal when GameManager.instance no longer
      // exists.
      GameManager.instance.onGameStartEvent += onGameStart;

      Hide();
    }

    /// <summary>
    /// Ignores both arguments and asks the GameManager to quit the game.
    /// </summary>
    void QuitGame(Team arg1, float arg2)
    {
      GameManager.instance.QuitGame();
    }

    protected void OnDestroy()
    {
      if (GameManager.instance)
        GameManager.instance.onGameStartEvent -= onGameStart;
    }

    void onGameStart()
    {
      ICollection<IPlayer> playersInRoom = PlayerManager.instance.PlayersInRoomOnStart;
      IEnumerable<IHeroControllable> enemyTeam = PlayerManager.instance.LocalPlayerEnemyTeam;
      IEnumerable<IHeroControllable> playerTeam = PlayerManager.instance.LocalPlayerTeam;

      this.playersInRoom.AddRange(playersInRoom);
      this.enemyTeam.AddRange(enemyTeam);
      this.playerTeam.AddRange(playerTeam);

      Vector3 westPosition = westTeamPanel.Position;
      Vector3 eastPosition = eastTeamPanel.Position;
      // Puts the local player's team panel at whichever of the two starting positions has the
      // greater y, and the other team's panel at the remaining one. This needs playerTeam to hold
      // at least one hero.
      if (this.playerTeam[0].EntityTeam == Team.West)
      {
        westTeamPanel.Position = westPosition.y > eastPosition.y ? westPosition : eastPosition;
        eastTeamPanel.Position = westPosition.y > eastPosition.y ? eastPosition : westPosition;
      }
      else
      {
        eastTeamPanel.Position = westPosition.y > eastPosition.y ? westPosition : eastPosition;
        westTeamPanel.Position = westPosition.y > eastPosition.y ? eastPosition : westPosition;
      }

      SetupPlayersList(this.playerTeam, this.enemyTeam, this.playersInRoom);

      isInited = true;
    }

    /// <summary>
    /// Matches each hero to a player by comparing the player's Name with the hero's EntityName, and
    /// uses that player's SlotNumber as the row index. Heroes with no matching player get no row.
    /// </summary>
    void SetupPlayersList(List<IHeroControllable> playerTeam, List<IHeroControllable> enemyTeam, List<IPlayer> players)
    {
      for (int i = 0; i < playerTeam.Count; i++)
      {
        IHeroControllable playerHero = playerTeam[i];

        for (int j = 0; j < players.Count; j++)
        {
          if (players[j].Name == playerHero.EntityName)
          {
            SetupPlayer(playerHero, players[j].SlotNumber);
            break;
          }
        }
      }

      for (int i = 0; i < enemyTeam.Count; i++)
      {
        IHeroControllable enemyHero = enemyTeam[i];
        for (int j = 0; j < players.Count; j++)
        {
          if (players[j].Name == enemyHero.EntityName)
          {
            SetupPlayer(enemyHero, players[j].SlotNumber);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Heroes on neither West nor East are skipped; slot must be a valid index into that team's row
    /// list.
    /// </summary>
    void SetupPlayer(IHeroControllable player, int slot)
    {
      if (player.EntityTeam == Team.West)
        westTeam[slot].Init(player);
      else if (player.EntityTeam == Team.East)
        eastTeam[slot].Init(player);
    }

    private void Update()
    {
      if (!IsVisible)
        return;

      if (nextEntityListUpdate > Time.time)
        return;

      // Schedules the next run updateInterval seconds ahead, so a run at Time.time 3.2 allows the
      // next at 3.7.
      nextEntityListUpdate = Time.time + updateInterval;

      if (!isInited)
        onGameStart();

      RefreshPlayersList();
    }

    public void RefreshPlayersList()
    {
      for (int i = 0; i < westTeam.Count; i++)
        westTeam[i].Refresh();
      for (int i = 0; i < eastTeam.Count; i++)
        eastTeam[i].Refresh();
    }

    public override void Show()
    {
      base.Show();
      RefreshPlayersList();
    }

    /// <summary>
    /// Flips visibility based on the underlying control; showing also refreshes the rows through
    /// Show.
    /// </summary>
    public void Toggle()
    {
      if (Control.IsVisible)
        Hide();
      else
        Show();
    }
  }
}
