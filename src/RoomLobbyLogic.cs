/*
 * Runs the room lobby that comes before a match. The constructor is both the setup and the reset:
 * it sets `instance`, fills the slot arrays and the hero ID pool, and subscribes the join, leave
 * and property-change handlers. Those handlers are subscribed only when this client is the
 * multiplayer game master. It also derives bot names, bot heroes and bot seat timings from the
 * room's name hash, so that clients in the same room share them. The lobby countdown is a
 * server-time deadline held in `LoadTimeStart`. Assigning that deadline broadcasts it and starts
 * the `TryRunGame` coroutine, which calls `StartLoadGame` once the countdown runs out.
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
using Assets._Others;
using Assets._Skins;
using Assets.game;
using Assets.maps;
using ExitGames.Client.Photon;
using UnityEngine;
using QuickgameData;
using Galmetec.ServerEngine.Client.Model;
using Item = Galmetec.ServerEngine.Client.Model.Item;
using Player = Assets._Network.Photon.Player;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class RoomLobbyLogic
{
    /// <summary>
    /// Lobby countdown in seconds. `MilisecondsToStartGame` clamps the remaining time to this value
    /// times 1000, which is 60000 ms.
    /// </summary>
    private const int WaitingTime = 60;
    private static DateTime timeLoadStarted;
    public static RoomData RoomData;
    /// <summary>
    /// One entry per bot seat, six seats in all, indexed as (team byte − 1) × 3 + slot. A sit time
    /// is the remaining countdown in milliseconds at which that bot appears seated, and a lock time
    /// is when it locks its hero.
    /// </summary>
    private int[] sitTimes = new int[6];
    private int[] lockTimes = new int[6];
    private bool[] hasBotSelectedHero = new bool[6];
    /// <summary>
    /// Set to 0–9999 in multiplayer and to -1 offline; -1 makes `GetBotNameForTeamAndSlot` fall
    /// back to random names.
    /// </summary>
    private static int RandomSeedForBotNames;
    /// <summary>
    /// Heroes marked `isUsedInGame`, shuffled once per lobby; bot seats pick from it by the same
    /// team/slot index as `sitTimes`.
    /// </summary>
    private HeroInitValues[] randomizeCharacters;

    /// <summary>
    /// Set when a `LOBBY_START_TIME` command arrives. Until then `HasBotSit` reports no seated
    /// bots.
    /// </summary>
    private bool hasReceivedStartTime = false;
    private int _loadTimeStart;
    /// <summary>
    /// Once set, later assignments to `LoadTimeStart` only re-broadcast the deadline and do not
    /// start a second `TryRunGame` loop.
    /// </summary>
    private bool corutineIsActive;

    private RoomLobbyLogic()
    {
        instance = this;
        westTeam = new int[5];
        eastTeam = new int[5];
        availableHeroesForPlayers = new Hashtable();

        // Only the game master tracks slots, hero IDs and events; other clients keep only the
        // player list.
        if (NetworkManager.IsMultiplayerGameMaster)
        {
            for (int i = 0; i < 5; i++)
            {
                // -1 marks a free slot; `IsSlotFree` and the leave handler rely on this value.
                westTeam[i] = eastTeam[i] = -1;
            }

            availableHeroID = new List<int>();
            // Builds a pool of 19 hero IDs, for i = 1..19, which `AssignHeroID` takes from the
            // front and the leave handler returns to the back.
            for (int i = 1; i < 20; i++)
            {
                availableHeroID.Add(EntityIDRange.GetHeroID(i));
            }

            PhotonGame photonGame = Singleton<NetworkManager>.instance.photonInstance;
            photonGame.PlayerLeftEvent += OnPlayerLeftEvent;
            photonGame.PlayerJoinEvent += OnPlayerJoinEvent;
            photonGame.currentPhotonRoom.PlayerPropertiesChanged += OnPlayerPropertiesChanged;
            // A game master that plays (the creator of a custom room) takes its place as the
            // players joining after it do.
            playersInRoom = new List<PlayerInfo>();
            // `playersInRoom` is still empty here, so the join handler takes its Count == 0 branch
            // and sets the start deadline 60 s ahead.
            if (!photonGame.LocalPlayer.IsSpectator)
            {
                OnPlayerJoinEvent(photonGame, new PlayerLeftJoinEventArgs(photonGame.LocalPlayer));
            }
            // Replaces the empty list used above with the room's actual players.
            playersInRoom = Singleton<NetworkManager>.instance.GetPlayersInRoom();
        }
        else if (Singleton<NetworkManager>.instance.Spectator)
        {
            playersInRoom = new List<PlayerInfo>();
        }
        else
        {
            playersInRoom = new List<PlayerInfo>() { Singleton<NetworkManager>.instance.LocalPlayer as PlayerInfo };
        }

        if (HeadlessMasterClient.TestBots)
        {
            StartLoadGame();
        }

        if (Singleton<NetworkManager>.instance.isMultiplayer)
        {
            // The seed comes from the room name, so the shuffle, bot names and seat timings below
            // are the same for every client in the room.
            int lobbyHashId = Singleton<NetworkManager>.instance.CurrentRoom.idName.GetHashCode();
            RoomLobbyLogic.RandomSeedForBotNames = Mathf.Abs(lobbyHashId) % 10000;

            this.randomizeCharacters = PersistentSingleton<InitDataManager>.instance.GetAviableHeroes().Where(x => x.isUsedInGame).ToArray();
            Utilities.Shuffle(this.randomizeCharacters, lobbyHashId);

            System.Random random = new System.Random(lobbyHashId);

            for (int i = 0; i < 6; i++)
            {
                // Example: sitTime 55000 and a draw of 2000 give lockTime 53000. The bot sits when
                // 55 s remain and locks when 53 s remain.
                this.sitTimes[i] = random.Next(53000, 58000);
                this.lockTimes[i] = this.sitTimes[i] - random.Next(500, 3000);
                this.hasBotSelectedHero[i] = false;
            }
        }
        else
        {
            // Offline the local player gets hero ID 10, and the shuffle uses a fixed seed of 0.
            Singleton<NetworkManager>.instance.LocalPlayer.HeroID = 10;
            RoomLobbyLogic.RandomSeedForBotNames = -1;
            this.randomizeCharacters = PersistentSingleton<InitDataManager>.instance.GetAviableHeroes().Where(x => x.isUsedInGame).ToArray();
            Utilities.Shuffle(this.randomizeCharacters, 0);
        }
    }

    public event Action onPlayerPropertiesChanged;

    public int MilisecondsToStartGame
    {
        get
        {
            // Example: deadline 100000, server time 70000 gives 30000. A past deadline or an unset
            // deadline (0) gives 0.
            int t = this.LoadTimeStart - Singleton<NetworkManager>.instance.ServerTimeInMilliSeconds;
            if (t < 0 || this.LoadTimeStart == 0)
            {
                return 0;
            }
            if (t > WaitingTime * 1000)
            {
                return WaitingTime * 1000;
            }
            return t;
        }
    }

    private int LoadTimeStart
    {
        get
        {
            return _loadTimeStart;
        }
        set
        {
            _loadTimeStart = value;
            if (!NetworkManager.IsMultiplayer)
            {
                return;
            }

            // Sends the deadline as a room command; receivers store it in `_loadTimeStart`
            // directly, so it is not re-sent from there.
            Hashtable propsToSet = new Hashtable { { (byte)Codes.LOBBY_START_TIME, _loadTimeStart } };
            Singleton<NetworkManager>.instance.SendRoomCommands(propsToSet, false);

            if (!this.corutineIsActive)
            {
                Singleton<NetworkManager>.instance.StartCoroutine(this.TryRunGame());
            }
        }
    }

    private IEnumerator TryRunGame()
    {
        this.corutineIsActive = true;
        // Polls once per frame; it keeps waiting while more than one second remains, while no
        // players are listed, and always in tutorial rooms.
        while (this.MilisecondsToStartGame > 1000 || playersInRoom.Count == 0 || Singleton<NetworkManager>.instance.CurrentRoom.tag == RoomTag.Tutorial)
        {
            yield return 0;
        }
        Debug.Log("Starting " + this.MilisecondsToStartGame);
        // Guards against a start that already happened, for example when every player got ready
        // earlier.
        if (!isGameStarted)
        {
            StartLoadGame();
        }
    }

    public static float TimeSinceLoadStarted
    {
        get
        {
            // Uses the local clock, not server time; `StartLoadGame` and `ReceiveBotPlayerData`
            // set the reference point.
            return (float)(new TimeSpan(DateTime.Now.Ticks - timeLoadStarted.Ticks).TotalSeconds);
        }
    }

    public bool IsGameStarted
    {
        get
        {
            return isGameStarted;
        }
    }
}
