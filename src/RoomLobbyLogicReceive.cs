/*
 * Provides the static entry points for local lobby actions and the receiver of the broadcast
 * player list. In multiplayer, slot, character and available-hero choices are sent as room
 * commands for the game master to apply. Offline they change the local player directly and raise
 * `onPlayerPropertiesChanged`. `ReceiveBotPlayerData` takes the combined player and bot list from
 * `SendPlayerAndBotData`. It re-links a reconnecting player to its hero and spawns or removes
 * heroes in a running game. It then hands the bots to the bot manager and moves the lobby into
 * loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Debug;
using Assets._Manager;
using Assets._Network;
using Assets._Network.Codes;
using Assets._Network.Photon;
using Assets._Network.Photon.LoadbalancingApi;
using Assets._OutGame;
using Assets._Skins;
using Assets.game;
using ExitGames.Client.Photon;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using Player = Assets._Network.Photon.Player;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class RoomLobbyLogic
{
    /// <summary>
    /// Set by the constructor and cleared by `DeactiveOldRoomLogic`; the static helpers dereference
    /// it without a null check.
    /// </summary>
    public static RoomLobbyLogic instance;
    
    // Local states
    private bool isGameStarted;
    private List<int> availableHeroID;  // This variable is only valid at master

    /// <summary>
    /// On the master this mirrors the room's players; on other clients it holds only the local
    /// player, or nothing for spectators.
    /// </summary>
    private ICollection<PlayerInfo> playersInRoom;
    private readonly int[] westTeam;  // This variable is only valid at master
    private readonly int[] eastTeam;  // This variable is only valid at master

    private readonly Hashtable availableHeroesForPlayers;   // This variable is only valid at master

    public static void ChooseSlotAndTeam(int slot, Team team)
    {
        if (Singleton<NetworkManager>.instance.isMultiplayer)
        {
            // Seats reserved for bots cannot be requested.
            if (IsSlotOccupiedByBot(team, slot))
            {
                return;
            }
            Hashtable propsToSet = new Hashtable { { (byte)Codes.SELECT_SLOT, slot }, { (byte)Codes.SELECT_TEAM, team } };
            // Sending of Command to change slot by local player
            Singleton<NetworkManager>.instance.SendRoomCommands(propsToSet, true);
        }
        else
        {
            // Offline the slot and team are written straight to the local player; once the game
            // has started they no longer change.
            if (instance.isGameStarted)
            {
                return;
            }

            Singleton<NetworkManager>.instance.LocalPlayer.Team = team;
            Singleton<NetworkManager>.instance.LocalPlayer.SlotNumber = slot;

            if (instance.onPlayerPropertiesChanged != null)
            {
                instance.onPlayerPropertiesChanged();
            }
        }
    }

    public static void ChooseCharacter(string id)
    {
        // In all-random drafts manual choices are ignored; heroes come from `SetRandomHeroes`.
        if (instance.DraftType == DraftType.AllRandom)
        {
            return;
        }

        if (Singleton<NetworkManager>.instance.isMultiplayer)
        {
            Hashtable propsToSet = new Hashtable { { (byte)Codes.SELECT_CHARACTER, id } };
            // Sending of Command to change character by local player
            Singleton<NetworkManager>.instance.SendRoomCommands(propsToSet, true);
        }
        else
        {
            // Offline after the start, a character can be set only if the player has none yet.
            if (instance.isGameStarted && !string.IsNullOrEmpty(Singleton<NetworkManager>.instance.LocalPlayer.CharacterName))
            {
                return;
            }
            Singleton<NetworkManager>.instance.LocalPlayer.CharacterName = id;
            if (instance.onPlayerPropertiesChanged != null)
            {
                instance.onPlayerPropertiesChanged();
            }

            SetHeroParams(id);
        }
    }

    public static void SetHeroParams(string id)
    {
        // Looks up the out-game hero with this definition ID; nothing changes when it is not
        // found.
        Hero hero = PersistentSingleton<InitDataManager>.instance.OutGameHeroes.FirstOrDefault(_ => _.HeroDefId == id);

        if (hero != null)
        {
            Item armor = hero.EquippedItems.FirstOrDefault(aItem => aItem.ItemType == EquipmentItemType.Armor);
            Item weapon = hero.EquippedItems.FirstOrDefault(wItem => wItem.ItemType == EquipmentItemType.Weapon);
            Item belt = hero.EquippedItems.FirstOrDefault(wItem => wItem.ItemType == EquipmentItemType.Belt);
            Item gloves = hero.EquippedItems.FirstOrDefault(wItem => wItem.ItemType == EquipmentItemType.Gloves);
            Item boots = hero.EquippedItems.FirstOrDefault(wItem => wItem.ItemType == EquipmentItemType.Boots);
            Item bomb = hero.EquippedItems.FirstOrDefault(wItem => wItem.ItemType == EquipmentItemType.Bomb);
            Item potion = hero.EquippedItems.FirstOrDefault(wItem => wItem.ItemType == EquipmentItemType.Potion);

            HeroParams heroParams = Singleton<NetworkManager>.instance.LocalPlayer.HeroParams;
            // Empty equipment slots become empty strings for these four. Belt, gloves and boots
            // are wrapped in `StatItem` even when the item is null.
            heroParams.armor = (armor != null) ? armor.HeroParam : string.Empty;
            heroParams.weapon = (weapon != null) ? weapon.HeroParam : string.Empty;
            heroParams.potion = (potion != null) ? potion.HeroParam : string.Empty;
            heroParams.bomb = (bomb != null) ? bomb.HeroParam : string.Empty;
            heroParams.belt = new HeroParams.StatItem(belt);
            heroParams.gloves = new HeroParams.StatItem(gloves);
            heroParams.boots = new HeroParams.StatItem(boots);

            for (int i = 0; i < 3; i++)
            {
                if (hero.SkillUpgrades != null)
                {
                    // The first three values of each of the first three skill upgrades are stored
                    // as bytes. Without upgrade data every value is 2.
                    heroParams.skillCustomizations[i].first = (byte) hero.SkillUpgrades[i].Values[0];
                    heroParams.skillCustomizations[i].second = (byte) hero.SkillUpgrades[i].Values[1];
                    heroParams.skillCustomizations[i].third = (byte) hero.SkillUpgrades[i].Values[2];
                } 
                else
                {
                    heroParams.skillCustomizations[i].first = 2;
                    heroParams.skillCustomizations[i].second = 2;
                    heroParams.skillCustomizations[i].third = 2;
                }   
            }

            Singleton<NetworkManager>.instance.LocalPlayer.HeroParams = heroParams;
        }
    }

    public static void SendAvailableCharacters(string[] ids)
    {
        if (Singleton<NetworkManager>.instance.isMultiplayer)
        {
            Hashtable propsToSet = new Hashtable { { (byte)Codes.GET_AVAILABLE_CHARACTERS, ids } };
            Singleton<NetworkManager>.instance.SendRoomCommands(propsToSet, true);
        }
        else
        {
            // Offline the list goes straight into the table that `SetRandomHeroForPlayer` reads.
            instance.availableHeroesForPlayers.Add(Singleton<NetworkManager>.instance.LocalPlayer.ID, ids);
        }
    }

    public static void ReceiveBotPlayerData(Hashtable data)
    {
        List<PlayerInfo> botsInRoom = new List<PlayerInfo>();
        IPlayer[] playersInRoom = null;
        
        // Only the first value in the table is processed; the `break` at the end of the loop
        // leaves after one pass.
        foreach (object value in data.Values)
        {
            playersInRoom = (IPlayer[])value;

            foreach (IPlayer player in playersInRoom)
            {
                if (player.IsBot)
                {
                    botsInRoom.Add(player as PlayerInfo);
                }
            }

            if (Singleton<NetworkManager>.instance.reconnecting)
            {
                if (Singleton<NetworkManager>.instance.Spectator)
                {
                    Singleton<NetworkManager>.instance.LocalPlayer.Team = Team.West;
                }
                else
                {
                    // A reconnecting player takes back the hero stored as `LastHeroID`: the
                    // matching entry gets the local player's ID, and its hero ID and team are
                    // copied to the local player.
                    int lastHeroID = PlayerPrefs.GetInt("LastHeroID");
                    foreach (IPlayer player in playersInRoom)
                    {
                        if (player.HeroID == lastHeroID)
                        {
                            Singleton<NetworkManager>.instance.LocalPlayer.HeroID = lastHeroID;
                            Singleton<NetworkManager>.instance.LocalPlayer.Team = player.Team;
                            (player as PlayerInfo).ID = Singleton<NetworkManager>.instance.LocalPlayer.ID;
                            break;
                        }
                    }
                }
            }

            // In a running or finished game, heroes are spawned for new entries and destroyed for
            // missing ones, compared by hero ID, before the stored list is replaced.
            if (GameStateManager.Current.Type == GameStateType.PlayingGame || GameStateManager.Current.Type == GameStateType.AfterGame)
            {
                foreach (IPlayer addedPlayer in FindAddedPlayers(PlayerManager.instance.PlayersInRoomOnStart, playersInRoom))
                {
                    Debug.Log("Spawning hero for player " + addedPlayer.Name);
                    PlayerManager.instance.SpawnHeroForPlayer(addedPlayer as PlayerInfo);
                }
                foreach (IPlayer removedPlayer in FindRemovedPlayers(PlayerManager.instance.PlayersInRoomOnStart, playersInRoom))
                {
                    PlayerManager.instance.DestroyPlayer(EntityManager.instance.GetEntity(removedPlayer.HeroID) as Hero);
                }
            }
            PlayerManager.instance.PlayersInRoomOnStart = playersInRoom;
            break;
        }
        BotManager.instance.ReceiveBotData(botsInRoom);
        GameManager.instance.SaveDataForReconnect();

        if (GameStateManager.Current.Type == GameStateType.RoomLobby)
        {
            // The lobby moves to loading only when the list contains the local player's hero. A
            // deathmatch room marked for reconnect also sets the reconnecting flag first.
            if (playersInRoom.Any(p => p.HeroID == Singleton<NetworkManager>.instance.LocalPlayer.HeroID))
            {

                var room = Singleton<NetworkManager>.instance.CurrentRoom;
                if (room.ForReconnect && room.mode == GameMode.DeathMatch)
                {
                    Singleton<NetworkManager>.instance.reconnecting = true;
                }
                GameStateManager.GoToState(GameStateType.LoadingGame);
            }
        }

        timeLoadStarted = DateTime.Now;
    }
}
