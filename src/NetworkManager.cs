using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using Assets._Network;
using Assets._Network.Actions;
using Assets._Network.Codes;
using Assets._Network.Delegates;
using Assets._Network.Photon;
using Assets._Network.Photon.LoadbalancingApi;
using Assets._Network.Tools;
using Assets._Photon;
using Assets.maps;
using ExitGames.Client.Photon;
using MatchmakingClient;
using QuickgameData;
using UnityEngine;
using Player = Assets._Network.Photon.Player;
using Room = Assets._Network.Room;

/// <summary>
/// The game's connection to the realtime server. Offline, or in a solo game, the local player is
/// a plain PlayerInfo and the local client is the game master. Online, the Photon client
/// (photonInstance) connects to the master server, rooms are created and joined through it, and
/// the game's own events (start, room commands, player data, entity properties, bundles) are sent
/// and dispatched here.
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
    public const string DefaultMasterServerAdress = "127.0.0.1:5055";
    public const string DefaultMatchmakingAdress = "127.0.0.1:4530";

    /// <summary>
    /// Players a map is made for, by map type.
    /// </summary>
    private static readonly Dictionary<MapType, int> playersPerMapType = new Dictionary<MapType, int>
    {
        { MapType.Map3x3, 6 },
        { MapType.Map5x5, 10 },
        { MapType.Map3xEnv, 3 }
    };

    /// <summary>
    /// No server can be reached: nothing connects and every game is a solo game.
    /// </summary>
    public static bool isOfflineMode;

    /// <summary>
    /// Matchmaking server given by the update data; the default one when empty.
    /// </summary>
    public static string InjectedMatchmakingAdress;

    /// <summary>
    /// False while the application is paused.
    /// </summary>
    public static bool IsBackgroundServiceRunning = true;

    /// <summary>
    /// How far behind the server time remote entities are shown.
    /// </summary>
    public static int InterpolationTimeLagInMilliseconds = 100;

    public static ConnectionQualityAssesment connectionQuality = new ConnectionQualityAssesment();

    public string MasterServerAdress = DefaultMasterServerAdress;

    /// <summary>
    /// Milliseconds between two entity property packets.
    /// </summary>
    public int packetIntervalInMilliseconds = 100;

    public PhotonGame photonInstance;
    public Lobby lobby;

    public bool reconnecting;

    public readonly GameProgressInfo updateGameProgressInfo = new GameProgressInfo();
    public readonly object updateProgressLock = new object();

    public event RoomDelegate JoinRoomCallback;
    public event CommandDelegate StartGameCallback;
    public event Action<Errors> DisconnectCallback;

    private readonly Room soloRoom = new Room();
    private bool spectator;
    private Action pendingRoomAction;
    private bool leavingOnPurpose;

    private readonly PropertiesPacket reliablePacket = new PropertiesPacket();
    private readonly PropertiesPacket unreliablePacket = new PropertiesPacket();
    private readonly Hashtable reliableEntities = new Hashtable();
    private readonly Hashtable unreliableEntities = new Hashtable();
    private readonly List<Hashtable> handedCollections = new List<Hashtable>();

    private static readonly EntityProperty[] SentCollections = { EntityProperty.Inventory, EntityProperty.ConsumableInventory, EntityProperty.Wallet, EntityProperty.DamageRedirectList, EntityProperty.Actions };
    private int lastPacketTime;
    private ReplaySerializer replay;
    private readonly List<PropertiesPacket> receivedPackets = new List<PropertiesPacket>();

    #region Static state

    public static bool IsMultiplayer
    {
        get { return instance != null && instance.isMultiplayer; }
    }

    /// <summary>
    /// The client that runs the game: the room's master client online, the local client otherwise.
    /// </summary>
    public static bool IsGameMaster
    {
        get
        {
            if (instance == null || !instance.isMultiplayer)
                return true;
            return instance.photonInstance != null && instance.photonInstance.IsInRoom && instance.photonInstance.LocalPlayer.IsMasterClient;
        }
    }

    public static bool IsMultiplayerGameMaster
    {
        get { return IsMultiplayer && IsGameMaster; }
    }

    public static bool IsConnected
    {
        get { return instance != null && instance.photonInstance != null && instance.photonInstance.IsConnected; }
    }

    /// <summary>
    /// Local clock in seconds, also while the game is paused.
    /// </summary>
    public static double CurrentTime
    {
        get { return Time.realtimeSinceStartup; }
    }

    /// <summary>
    /// One-way delay of the packets in seconds.
    /// </summary>
    public static float TimeLagInSeconds
    {
        get { return connectionQuality.Lag * 0.001f; }
    }

    #endregion

    #region Local player and mode

    /// <summary>
    /// A game on this device only (tutorial, offline play, test maps).
    /// </summary>
    public bool IsSoloMode { get; set; }

    public bool isMultiplayer
    {
        get { return !isOfflineMode && !IsSoloMode; }
    }

    /// <summary>
    /// Online the network player, whose changes go to the room; in a solo game its plain data.
    /// Both share the same values.
    /// </summary>
    public IPlayer LocalPlayer
    {
        get
        {
            CreateClient();
            if (isMultiplayer)
                return photonInstance.LocalPlayer;
            return photonInstance.LocalPlayer.playerinfo;
        }
    }

    public int PlayerId
    {
        get { return LocalPlayer.ID; }
    }

    public Team PlayerTeam
    {
        get { return LocalPlayer.Team; }
    }

    public bool Spectator
    {
        get { return spectator; }
        set
        {
            spectator = value;
            LocalPlayer.IsSpectator = value;
        }
    }

    public bool IsPlayerReady
    {
        get { return LocalPlayer.IsReady; }
        set { LocalPlayer.IsReady = value; }
    }

    public float LoadingProgress
    {
        get { return LocalPlayer.LoadingProgress; }
        set { LocalPlayer.LoadingProgress = value; }
    }

    public int ServerTimeInMilliSeconds
    {
        get
        {
            if (isMultiplayer && photonInstance != null && photonInstance.IsConnected)
                return photonInstance.ServerTimeInMilliSeconds;
            return (int)(Time.time * 1000f);
        }
    }

    public float ServerTimeInSeconds
    {
        get { return ServerTimeInMilliSeconds * 0.001f; }
    }

    #endregion

    #region Room

    /// <summary>
    /// The room this client is in: read from the server's room online (a room of default values
    /// outside a room, as Room reads a missing one), a local room in a solo game.
    /// </summary>
    public Room CurrentRoom
    {
        get
        {
            if (!isMultiplayer)
                return soloRoom;
            return new Room(photonInstance == null ? null : photonInstance.currentPhotonRoom);
        }
    }

    public List<Room> GetRoomLobbyCollection()
    {
        return lobby != null ? lobby.GetLobbyRooms() : new List<Room>();
    }

    public List<Room> GetRoomGamesCollection()
    {
        return lobby != null ? lobby.GetRunningGames() : new List<Room>();
    }

    /// <summary>
    /// The players in the room; spectators (the headless game master is one) watch and don't
    /// play, so they are left out. Without includeLocal the local player is left out too.
    /// </summary>
    public List<PlayerInfo> GetPlayersInRoom(bool includeLocal = true)
    {
        if (!isMultiplayer || photonInstance == null || photonInstance.currentPhotonRoom == null)
        {
            List<PlayerInfo> solo = new List<PlayerInfo>();
            if (includeLocal)
                solo.Add((PlayerInfo)LocalPlayer);
            return solo;
        }
        return photonInstance.currentPhotonRoom.Players.Values
            .OfType<Player>()
            .Where(p => (includeLocal || !p.IsLocal) && !p.IsSpectator)
            .OrderBy(p => p.ID)
            .Select(p => p.playerinfo)
            .ToList();
    }

    public bool IsCurrentRoomLoaded()
    {
        return !PlayersStillLoadingGame().Any();
    }

    public IEnumerable<PlayerInfo> PlayersStillLoadingGame()
    {
        return GetPlayersInRoom().Where(p => !p.IsSpectator && p.LoadingProgress < 1f).ToList();
    }

    /// <summary>
    /// Creates a room for the map and joins it. Without a name the server picks one.
    /// </summary>
    public void CreateRoom(string roomName, Map map, RoomTag tag, bool addBots, DraftType draft)
    {
        int players;
        if (!playersPerMapType.TryGetValue(map.mapType, out players))
            players = 6;
        // The game master and the spectator places come on top of the players.
        byte maxPlayers = (byte)(players + 1 + Room.MaxSpectators);

        Hashtable properties = new Hashtable();
        properties[RoomProperty.RoomDisplayName] = string.IsNullOrEmpty(roomName) ? map.mapName : roomName;
        properties[RoomProperty.AddBots] = addBots;
        properties[RoomProperty.RoomState] = (byte)RoomState.WaitingForPlayers;
        properties[RoomProperty.MapAsset] = map.mapSceneName;
        properties[RoomProperty.Tag] = (byte)tag;
        properties[RoomProperty.MapType] = (int)map.mapType;
        properties[RoomProperty.Draft] = (byte)draft;
        properties[RoomProperty.GameMode] = (byte)map.gameMode;
        properties[RoomProperty.Branch] = Branch;
        properties[RoomProperty.SpectatorCount] = 0;

        string name = roomName;
        RunOnMaster(() =>
        {
            if (!photonInstance.OpCreateRoom(name, true, true, maxPlayers, properties, RoomProperty.All))
                OnDisconnect(Errors.NetworkError);
        });
    }

    public void JoinRoom(string roomName)
    {
        RunOnMaster(() =>
        {
            if (!photonInstance.OpJoinRoom(roomName, false))
                OnDisconnect(Errors.NetworkError);
        });
    }

    /// <summary>
    /// Joins the room a game server holds for a match the matchmaking server found. In dev mode
    /// the room is created when no game server holds it.
    /// </summary>
    public void JoinHeadlessRoom(RoomData room, bool dev = false)
    {
        if (room == null || string.IsNullOrEmpty(room.Name))
        {
            OnDisconnect(Errors.NoHeadlessRooms);
            return;
        }
        RunOnMaster(() =>
        {
            if (!photonInstance.OpJoinRoom(room.Name, dev))
                OnDisconnect(Errors.HeadlessError);
        });
    }

    /// <summary>
    /// Joins a running game as a spectator: as a player getting back into its match, it takes the
    /// match's players from the room and loads the game.
    /// </summary>
    public void JoinSpectateGame()
    {
        Spectator = true;
        reconnecting = true;
        GameStateManager.GoToState(GameStateType.ConnectingRoom);
        RunOnMaster(() =>
        {
            Room game = GetRoomGamesCollection().FirstOrDefault();
            if (game == null)
            {
                OnDisconnect(Errors.RoomDoesNotExist);
                return;
            }
            photonInstance.OpJoinRoom(game.idName, false);
        });
    }

    /// <summary>
    /// Leaves the room, uploading the replay the game master recorded there. False when the client
    /// is in no room.
    /// </summary>
    public bool LeaveRoom()
    {
        UploadReplay();
        ClearPackets();
        if (photonInstance == null || !photonInstance.IsInRoom)
            return false;
        leavingOnPurpose = true;
        return photonInstance.OpLeaveRoom();
    }

    /// <summary>
    /// Asks the backend whether the last match is still running; if it is, the main menu offers
    /// to get back into it.
    /// </summary>
    public void TryReconnect()
    {
        if (isOfflineMode || reconnecting)
            return;
        if (PrefsKeys.HasReconnectData)
            PrefsKeys.IsReplayAvailable();
    }

    /// <summary>
    /// Goes back into the saved room of the last match.
    /// </summary>
    public void ReconnectToGame()
    {
        if (!PrefsKeys.HasReconnectData)
            return;
        reconnecting = true;
        IsSoloMode = false;
        string roomName = PlayerPrefs.GetString(PrefsKeys.RoomName);
        string gameServer = PlayerPrefs.GetString(PrefsKeys.GameServer);
        GameStateManager.GoToState(GameStateType.ConnectingRoom);
        EnsureConnection();
        if (!photonInstance.OpJoinRoomOnGameServer(gameServer, roomName))
            OnDisconnect(Errors.NetworkError);
    }

    /// <summary>
    /// Stores the room state under the key in the room properties, for every player and the
    /// lobby list.
    /// </summary>
    public void SetRoomProperty(RoomState state, string key)
    {
        SetRoomProperty((byte)state, key);
    }

    /// <summary>
    /// Stores the value under the key in the room properties. An enum is stored as its number,
    /// as it arrives at the others.
    /// </summary>
    public void SetRoomProperty(object value, string key)
    {
        if (!isMultiplayer || photonInstance == null || photonInstance.currentPhotonRoom == null)
            return;
        if (value is Enum)
            value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
        photonInstance.currentPhotonRoom.SetCustomProperties(new Hashtable { { key, value } });
    }

    #endregion

    #region Sending

    /// <summary>
    /// Room commands of the lobby: to the game master, or from the game master to all others.
    /// </summary>
    public void SendRoomCommands(Hashtable commands, bool toMaster)
    {
        RaiseEvent(GameEvent.RoomCommands, commands, true, toMaster ? ReceiverGroup.MasterClient : ReceiverGroup.Others, null);
    }

    /// <summary>
    /// The list of players and bots of the match, from the game master to all others, kept in the
    /// room for those who join the running match (a player reconnecting, a spectator).
    /// </summary>
    public void SendPlayerAndBotData(Hashtable data)
    {
        RaiseEvent(GameEvent.BotPlayerData, data, true, ReceiverGroup.Others, null, EventCaching.AddToRoomCache);
    }

    /// <summary>
    /// The start time of the game (server milliseconds), from the game master to all others.
    /// </summary>
    public void SendStartToAll(int startTime)
    {
        StartReplay();
        RaiseEvent(GameEvent.Start, new Hashtable { { (byte)EventProperty.StartTime, startTime } }, true, ReceiverGroup.Others, null);
    }

    /// <summary>
    /// The winner of the game (key 0), from the game master to all others.
    /// </summary>
    public void SendShowWinner(Team winner)
    {
        RaiseEvent(GameEvent.ShowWinner, new Hashtable { { (byte)0, (byte)winner } }, true, ReceiverGroup.Others, null);
    }

    /// <summary>
    /// A minion the game master spawned (its prefab, place, team, lane and id), to all others.
    /// </summary>
    public void SendSpawnMinion(Hashtable minion)
    {
        RaiseEvent(GameEvent.SpawnMinions, minion, true, ReceiverGroup.Others, null);
    }

    /// <summary>
    /// A player's order for its hero (a network dispatcher's), to the game master.
    /// </summary>
    public void SendPlayerCommands(Hashtable command)
    {
        RaiseEvent(GameEvent.PlayerCommands, command, true, ReceiverGroup.MasterClient, null);
    }

    /// <summary>
    /// Tells the game master that this client is back in a running game.
    /// </summary>
    public void SendPlayerReconnectEvent()
    {
        RaiseEvent(GameEvent.PlayerReconnect, null, true, ReceiverGroup.MasterClient, null);
    }

    /// <summary>
    /// Changed bundle data, to all others or to the given actors only.
    /// </summary>
    public void SendBundleData(Hashtable data, int[] receivers = null)
    {
        Hashtable content = new Hashtable { { (byte)1, ServerTimeInMilliSeconds }, { (byte)2, data } };
        RaiseEvent(GameEvent.BundleChanged, content, true, ReceiverGroup.Others, receivers);
    }

    /// <summary>
    /// True when the next reliable packet is being collected.
    /// </summary>
    public bool ShouldPrepareReliablePacket
    {
        get { return IsPacketDue; }
    }

    public bool ShouldPrepareUnreliablePacket
    {
        get { return IsPacketDue; }
    }

    /// <summary>
    /// Moves the changed properties of an entity, under its id, to the packet being collected:
    /// the sender's table is emptied, and the collections it held (actions, inventories, wallet)
    /// once the packet is sent, so that each change goes once. Later values of the same entity
    /// are merged into the earlier ones.
    /// </summary>
    public void AddPropertiesToPacket(int entityId, Hashtable properties, bool isReliable)
    {
        if (properties == null || properties.Count == 0)
            return;
        Hashtable entities = isReliable ? reliableEntities : unreliableEntities;
        Hashtable entity = entities[entityId] as Hashtable;
        if (entity == null)
        {
            entity = new Hashtable { { (byte)EntityProperty.ID, entityId } };
            entities[entityId] = entity;
        }
        entity.Merge(properties);
        Hashtable collections = new Hashtable();
        foreach (EntityProperty collection in SentCollections)
            collections[(byte)collection] = properties[(byte)collection];
        handedCollections.Add(collections);
        properties.Clear();
    }

    /// <summary>
    /// Hands the replay of the match to the backend and ends recording.
    /// </summary>
    public void UploadReplay()
    {
        if (replay == null)
            return;
        replay.UploadFile();
        replay = null;
    }

    private bool IsPacketDue
    {
        get { return IsMultiplayerGameMaster && ServerTimeInMilliSeconds - lastPacketTime >= packetIntervalInMilliseconds; }
    }

    private void RaiseEvent(GameEvent gameEvent, object content, bool reliable, ReceiverGroup receivers, int[] targetActors, EventCaching cache = EventCaching.DoNotCache)
    {
        if (!isMultiplayer || photonInstance == null || !photonInstance.IsInRoom)
            return;
        if (!photonInstance.OpRaiseEvent((byte)gameEvent, content, reliable, reliable ? (byte)0 : (byte)1, targetActors, receivers, cache))
            Debug.LogWarning("Could not send " + gameEvent);
    }

    private void SendPackets()
    {
        if (!IsPacketDue)
            return;
        lastPacketTime = ServerTimeInMilliSeconds;
        SendPacket(reliablePacket, reliableEntities, true);
        SendPacket(unreliablePacket, unreliableEntities, false);
        foreach (Hashtable collections in handedCollections)
        {
            foreach (EntityProperty collection in SentCollections)
                collections.ClearCollection(collection);
        }
        handedCollections.Clear();
    }

    private void SendPacket(PropertiesPacket packet, Hashtable entities, bool reliable)
    {
        if (entities.Count == 0)
            return;
        packet.AddData(entities.CloneAsHashtable(), reliable);
        entities.Clear();
        Hashtable data = packet.GetAllData(ServerTimeInMilliSeconds);
        RaiseEvent(GameEvent.EntityPropertiesChanged, data, packet.Reliable, ReceiverGroup.Others, null);
        if (replay != null)
            replay.Serialize(packet);
        packet.Clear();
    }

    private void ClearPackets()
    {
        receivedPackets.Clear();
        reliableEntities.Clear();
        unreliableEntities.Clear();
        reliablePacket.Clear();
        unreliablePacket.Clear();
        handedCollections.Clear();
    }

    private void StartReplay()
    {
        UploadReplay();
        Room room = CurrentRoom;
        if (room == null || PlayerManager.instance == null || PlayerManager.instance.PlayersInRoomOnStart == null)
            return;
        replay = new ReplaySerializer(room.maptype, room.mapAsset, PlayerManager.instance.PlayersInRoomOnStart.ToArray());
    }

    #endregion

    #region Receiving

    private void OnGameEvent(byte eventCode, object content, int senderActorNr)
    {
        Hashtable data = content as Hashtable;
        Player sender = photonInstance.GetPlayer(senderActorNr);
        switch ((GameEvent)eventCode)
        {
            case GameEvent.Start:
                if (data != null && StartGameCallback != null)
                    StartGameCallback(this, new StartArgs((int)data[(byte)EventProperty.StartTime]));
                break;
            case GameEvent.RoomCommands:
                if (data != null && sender != null && RoomLobbyLogic.instance != null)
                    RoomLobbyLogic.instance.ProcessRoomCommands(data, sender);
                break;
            case GameEvent.BotPlayerData:
                if (data != null)
                    RoomLobbyLogic.ReceiveBotPlayerData(data);
                break;
            case GameEvent.BundleChanged:
                if (data != null && BundleManager.instance != null)
                    BundleManager.instance.UpdateQueues(data);
                break;
            case GameEvent.PlayerCommands:
                if (data != null && IsGameMaster)
                    ApplyPlayerCommand(data);
                break;
            case GameEvent.PlayerReconnect:
                if (IsGameMaster && sender != null)
                    OnPlayerReconnected(sender);
                break;
            case GameEvent.ShowWinner:
                if (data != null)
                    Assets.game.GameManager.instance.ShowWinner((Team)(byte)data[(byte)0]);
                break;
            case GameEvent.SpawnMinions:
                if (data != null && MinionManager.instance != null)
                    MinionManager.instance.SpawnRemoteMinion(data);
                break;
            case GameEvent.EntityPropertiesChanged:
                if (data != null)
                {
                    PropertiesPacket packet = new PropertiesPacket(data);
                    connectionQuality.UpdateStats(packet.ServerTime);
                    receivedPackets.Add(packet);
                    ApplyReceivedPackets();
                }
                break;
        }
    }

    /// <summary>
    /// Hands the received entity properties, with the time of their packet, to the entities'
    /// slave controllers once the game can take them; until then the packets wait. A spawn not
    /// known yet (an entity's creation, with its owner) is created when the properties announce it.
    /// </summary>
    private void ApplyReceivedPackets()
    {
        Assets.game.GameManager game = Assets.game.GameManager.instance;
        if (game == null || !game.IsGameReadyToReceiveData || EntityManager.instance == null)
            return;
        // Taken off the queue first: a packet goes to the entities once, even when one of them
        // fails to take it.
        List<PropertiesPacket> packets = new List<PropertiesPacket>(receivedPackets);
        receivedPackets.Clear();
        foreach (PropertiesPacket packet in packets)
        {
            foreach (Hashtable properties in packet)
            {
                object id = properties[(byte)EntityProperty.ID];
                if (!(id is int))
                    continue;
                Entity entity = EntityManager.instance.GetEntity((int)id);
                if (entity == null && properties.ContainsKey((byte)EntityProperty.NewEntity) && properties.ContainsKey((byte)EntityProperty.OwnerID) && SpawnManager.instance != null)
                    entity = SpawnManager.instance.CreateRemoteSpawn(properties) as Entity;
                if (entity == null)
                    continue;
                if (!properties.ContainsKey((byte)EntityProperty.Time))
                    properties[(byte)EntityProperty.Time] = packet.ServerTime;
                EntitySlaveController slave = entity.Controller as EntitySlaveController;
                if (slave != null)
                    slave.UpdateQueues(properties, packet.ContainsAllEntities);
            }
        }
    }

    /// <summary>
    /// The full state of every entity the game master sends, in one packet that holds them all.
    /// </summary>
    private void SendAllEntities(int[] receivers)
    {
        if (EntityManager.instance == null)
            return;
        Hashtable entities = new Hashtable();
        foreach (Entity entity in EntityManager.instance.GetAllEntities())
        {
            Assets._Network.Sender.BasicEntity.EntitySender sender = entity.Controller == null ? null : entity.Controller.Entity as Assets._Network.Sender.BasicEntity.EntitySender;
            if (sender == null)
                continue;
            Hashtable table = new Hashtable();
            sender.GetAllProperties(table);
            entities[entity.Id] = table;
        }
        PropertiesPacket packet = new PropertiesPacket();
        packet.AddData(entities, true);
        packet.ContainsAllEntities = true;
        RaiseEvent(GameEvent.EntityPropertiesChanged, packet.GetAllData(ServerTimeInMilliSeconds), true, ReceiverGroup.Others, receivers);
    }

    /// <summary>
    /// On the game master a player's order (key 0 the command, key 1 the hero id, its arguments
    /// from key 2 on) is given to the hero as a local player's order is.
    /// </summary>
    private void ApplyPlayerCommand(Hashtable command)
    {
        Hero hero = EntityManager.instance == null ? null : EntityManager.instance.GetEntity((int)command[(byte)1]) as Hero;
        HeroInputLocalDispatcher dispatcher = hero == null ? null : hero.GetComponentInChildren<HeroInputLocalDispatcher>();
        if (dispatcher == null)
            return;
        if (dispatcher.Hero == null)
            dispatcher.Initialize();
        object[] args = Enumerable.Range(2, command.Count - 2).Select(i => command[(byte)i]).ToArray();
        switch ((CommandAction)(byte)command[(byte)0])
        {
            case CommandAction.MoveToPositionOnMap:
                dispatcher.MoveToPositionOnMap((Vector3)args[0]);
                break;
            case CommandAction.AttackOrFollow:
                dispatcher.AttackTarget(EntityManager.instance.GetEntity((int)args[0]));
                break;
            case CommandAction.UseSkill:
                dispatcher.UseSkill(hero.GetSkill((int)args[0]), SkillParamsOf(args, 1));
                break;
            case CommandAction.UseItem:
                dispatcher.UseItem(new Assets._Common.Id((string)args[0]), (int)args[1], SkillParamsOf(args, 2));
                break;
            case CommandAction.IncreaseSkillLvl:
                dispatcher.IncreaseSkillLvl((int)args[0]);
                break;
            case CommandAction.BuyItem:
                dispatcher.BuyItem(Assets._Shop.ShopManager.instance.GetShop((string)args[0]), new Assets._Common.Id((string)args[1]));
                break;
            case CommandAction.Teleport:
                dispatcher.Teleport();
                break;
        }
    }

    /// <summary>Where an order aims: target id, position, start, end and points, from args[from] on.</summary>
    private static SkillParams SkillParamsOf(object[] args, int from)
    {
        if (args.Length < from + 5)
            return null;
        return new SkillParams(EntityManager.instance.GetEntity((int)args[from]))
        {
            targetPosition = (Vector3)args[from + 1],
            startPosition = (Vector3)args[from + 2],
            endPosition = (Vector3)args[from + 3],
            points = args[from + 4] as Vector3[]
        };
    }

    /// <summary>
    /// A player got back into the running game: it gets the players, the bundles, every entity's
    /// state and the start time again.
    /// </summary>
    private void OnPlayerReconnected(Player player)
    {
        int[] receiver = { player.ID };
        if (PlayerManager.instance != null && PlayerManager.instance.PlayersInRoomOnStart != null)
        {
            Hashtable players = new Hashtable { { Codes.ENUMERABLE_AVAILABLE_PLAYERS_KEY, PlayerManager.instance.PlayersInRoomOnStart.ToArray() } };
            RaiseEvent(GameEvent.BotPlayerData, players, true, ReceiverGroup.Others, receiver);
        }
        if (BundleManager.instance != null)
            BundleManager.instance.ForceFullSync(receiver);
        SendAllEntities(receiver);
        if (Assets.game.GameManager.instance != null)
        {
            int startTime = (int)(Assets.game.GameManager.instance.GameStartTime * 1000f);
            RaiseEvent(GameEvent.Start, new Hashtable { { (byte)EventProperty.StartTime, startTime } }, true, ReceiverGroup.Others, receiver);
        }
    }

    private void OnJoinedRoom()
    {
        leavingOnPurpose = false;
        lock (updateProgressLock)
        {
            updateGameProgressInfo.Clear();
        }
        photonInstance.currentPhotonRoom.PlayerPropertiesChanged += OnPlayerPropertiesChanged;
        if (spectator)
        {
            Room room = CurrentRoom;
            photonInstance.currentPhotonRoom.SetCustomProperties(new Hashtable { { RoomProperty.SpectatorCount, room.SpectatorCount + 1 } });
        }
        if (JoinRoomCallback != null)
            JoinRoomCallback(this, new RoomArgs((short)ErrorCode.Ok, CurrentRoom));
    }

    private void OnJoinRoomError(short returnCode)
    {
        Errors error;
        switch ((ErrorCode)returnCode)
        {
            case ErrorCode.GameIdAlreadyExists:
                error = Errors.RoomNameTaken;
                break;
            case ErrorCode.GameFull:
                error = Errors.RoomFull;
                break;
            case ErrorCode.GameDoesNotExist:
            case ErrorCode.GameClosed:
                error = reconnecting ? Errors.RoomDoesNotExist : Errors.NoHeadlessRooms;
                break;
            default:
                error = Errors.NetworkError;
                break;
        }
        OnDisconnect(error);
    }

    private void OnLeftRoom()
    {
        ClearPackets();
        if (!leavingOnPurpose)
            OnDisconnect(Errors.NetworkError);
        leavingOnPurpose = false;
    }

    private void OnDisconnected(DisconnectCause cause)
    {
        if (cause != DisconnectCause.None)
            OnDisconnect(Errors.NetworkError);
    }

    private void OnPlayerPropertiesChanged()
    {
        if (photonInstance == null || photonInstance.currentPhotonRoom == null)
            return;
        lock (updateProgressLock)
        {
            foreach (Player player in photonInstance.currentPhotonRoom.Players.Values.OfType<Player>())
            {
                if (!player.IsLocal)
                    updateGameProgressInfo[player.playerinfo.FullName] = player.LoadingProgress;
            }
        }
    }

    private void OnDisconnect(Errors cause)
    {
        Debug.LogWarning("Network: " + cause);
        if (DisconnectCallback != null)
            DisconnectCallback(cause);
    }

    #endregion

    #region Connection

    private string Branch
    {
        get { return BuildInfo.instance != null && BuildInfo.instance.branch != null ? BuildInfo.instance.branch : "no property"; }
    }

    /// <summary>
    /// Creates the Photon client and connects it to the master server, unless already done.
    /// </summary>
    private void EnsureConnection()
    {
        CreateClient();
        photonInstance.MasterServerAddress = MasterServerAdress;
        if (photonInstance.State == ClientState.Uninitialized || photonInstance.State == ClientState.Disconnected)
        {
            if (HeadlessMasterClient.IsRunning)
                photonInstance.LocalPlayer.IsSpectator = true;
            photonInstance.Connect();
        }
    }

    /// <summary>
    /// Runs the room operation once the client is on the master server.
    /// </summary>
    private void RunOnMaster(Action action)
    {
        if (isOfflineMode)
        {
            OnDisconnect(Errors.NetworkError);
            return;
        }
        IsSoloMode = false;
        EnsureConnection();
        if (photonInstance.State == ClientState.JoinedLobby)
            action();
        else
            pendingRoomAction = action;
    }

    /// <summary>
    /// Creates the Photon client, not yet connected, unless it exists.
    /// </summary>
    private void CreateClient()
    {
        if (photonInstance != null)
            return;
        CustomTypes.Register();
        photonInstance = new PhotonGame(MasterServerAdress, PlayerPrefs.GetString(PrefsKeys.PlayerName, string.Empty));
        photonInstance.onJoinedRoom += OnJoinedRoom;
        photonInstance.onJoinRoomError += OnJoinRoomError;
        photonInstance.onLeftRoom += OnLeftRoom;
        photonInstance.onDisconnected += OnDisconnected;
        photonInstance.onGameEvent += OnGameEvent;
        lobby = new Lobby(photonInstance);
        connectionQuality.photonInstance = photonInstance;
    }

    protected override void Awake()
    {
        base.Awake();
        CreateClient();
        if (QuickGameClient.Instance == null)
            QuickGameClient.Connect(string.IsNullOrEmpty(InjectedMatchmakingAdress) ? DefaultMatchmakingAdress : InjectedMatchmakingAdress);
    }

    private void Start()
    {
        if (!isOfflineMode)
            EnsureConnection();
        // The game master tells the others who won.
        Assets.game.GameManager.instance.onGameEndEvent += (winner, time) =>
        {
            if (IsMultiplayerGameMaster)
                SendShowWinner(winner);
        };
    }

    private void Update()
    {
        if (photonInstance != null)
        {
            photonInstance.Service();
            if (pendingRoomAction != null && photonInstance.State == ClientState.JoinedLobby)
            {
                Action action = pendingRoomAction;
                pendingRoomAction = null;
                action();
            }
        }
        if (QuickGameClient.Instance != null)
            QuickGameClient.Instance.Service();
        if (isMultiplayer && photonInstance != null && photonInstance.IsInRoom)
        {
            connectionQuality.Update();
            if (receivedPackets.Count > 0)
                ApplyReceivedPackets();
        }
    }

    private void LateUpdate()
    {
        if (photonInstance != null && photonInstance.IsInRoom)
        {
            SendPackets();
            photonInstance.Service();
        }
    }

    private void OnApplicationQuit()
    {
        UploadReplay();
        if (photonInstance != null)
            photonInstance.Disconnect();
        if (QuickGameClient.Instance != null)
            QuickGameClient.Instance.Disconnect();
    }

    #endregion
}


