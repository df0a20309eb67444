/*
 * Holds the lobby logic of the game master and the helpers for bot seats. Clients send commands,
 * and `ProcessRoomCommands` applies them: it validates slot and character choices against the
 * master's `westTeam`/`eastTeam` arrays and the player list. Results are written back as actor
 * properties through `OpSetPropertiesOfActor`. The join and leave handlers place players, hand out
 * hero IDs from a pool, and move the countdown. The property-change handler starts the game once
 * all players are ready. `StartLoadGame` then assigns random heroes, prepares bots, and broadcasts
 * the combined player and bot list, which `ReceiveBotPlayerData` applies on every client. Static
 * helpers read the shared bot tables to fake bot seating, locking and hero picks during the
 * countdown.
 */
using Assets._Client;
using Assets._Debug;
using Assets._Network;
using Assets._Network.Codes;
using Assets._Network.Photon;
using Assets._Network.Photon.LoadbalancingApi;
using Assets._Manager;
using Assets.game;
using Assets.maps;


using Assets._Others;

using ExitGames.Client.Photon;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Player = Assets._Network.Photon.Player;
using RoomTag = QuickgameData.RoomTag;
using RoomState = QuickgameData.RoomState;


public partial class RoomLobbyLogic
{
    /// <summary>
    /// Each command key is checked on its own, so one table may carry several commands. A
    /// `SELECT_SLOT` command is expected to come with `SELECT_TEAM` in the same table.
    /// </summary>
    public void ProcessRoomCommands(Hashtable data, Player actor)
    {
        // Character changes are ignored once the sender is ready or the game has started.
        if (data.Contains((byte)Codes.SELECT_CHARACTER) && !actor.IsReady && !isGameStarted)
        {
            SelectCharacterForHero((string)data[(byte)Codes.SELECT_CHARACTER], actor.ID);
        }

        if (data.Contains((byte)Codes.SELECT_SLOT) && !actor.IsReady)
        {
            int slot = (int)data[(byte)Codes.SELECT_SLOT];
            Team team = (Team)(byte)data[(byte)Codes.SELECT_TEAM];

            Room room = Singleton<NetworkManager>.instance.CurrentRoom;
            // In these modes every player is on the West team, so requests for other teams are
            // dropped silently.
            if (room.mode == GameMode.BattleArena || room.mode == GameMode.BossMode || room.IsCoop)
            {
                if (team != Team.West) return;
            }

            if (IsSlotFree(team, slot))
            {
                SelectSlot(team, slot, actor);

                // After a move, a character that a player on the new team already holds is
                // cleared, so no team ends up with duplicates.
                if (!string.IsNullOrEmpty(actor.CharacterName))
                {
                    int find = playersInRoom.Count(p => p.Team == team && p.ID != actor.ID && p.CharacterName == actor.CharacterName);
                    if (find > 0)
                    {
                        Debug.Log("deselected hero " + actor.CharacterName + " for player " + actor.Name + " because somone else selected it");
                        SelectCharacterForHero(string.Empty, actor.ID);
                    }
                }
            }
        }

        if (data.Contains((byte)Codes.GET_AVAILABLE_CHARACTERS))
        {
            string[] availableCharacterss = (string[])data[(byte)Codes.GET_AVAILABLE_CHARACTERS];
            Debug.Log("Received characters for player: " + actor.Name + " " + string.Join(" | ", availableCharacterss));
            // Stores which heroes this actor may play; `SetRandomHeroForPlayer` limits its random
            // pick to these names.
            this.availableHeroesForPlayers.Add(actor.ID, availableCharacterss);
        }

        if (data.Contains((byte)Codes.LOBBY_START_TIME))
        {
            if (Singleton<NetworkManager>.instance.CurrentRoom.tag != RoomTag.Tutorial)
            {
                this.hasReceivedStartTime = true;
                // Writes the backing field, not the property, so receiving the deadline neither
                // re-broadcasts it nor starts the run coroutine.
                this._loadTimeStart = (int)data[(byte)Codes.LOBBY_START_TIME];
            }
        }
        if (data.Contains((byte)Codes.LOBBY_START_TEST))
        {
            IPlayer[] bots = (IPlayer[])data[(byte)Codes.LOBBY_START_TEST];
            BotManager.instance.ReceiveBotData(bots.Cast<PlayerInfo>().ToList());
            HeadlessMasterClient.TestBots = true;
            // At a time scale above 1.1, the room is also closed and hidden during the bot test.
            if (Time.timeScale > 1.1f)
            {
                Singleton<NetworkManager>.instance.photonInstance.currentPhotonRoom.IsOpen = false;
                Singleton<NetworkManager>.instance.photonInstance.currentPhotonRoom.IsVisible = false;
            }

            // The test start waits until the room reports no players, then loads the game with
            // bots only.
            Singleton<NetworkManager>.instance.StartCoroutine(RoomLobbyLogic.WaitForPlayeExitToStartGame());
        }
    }

    private void SelectCharacterForHero(string characterID, int playerID)
    {
        // Clearing the character (empty string) bypasses the duplicate check, so a deselect is
        // never refused.
        if (!string.IsNullOrEmpty(characterID) && Singleton<NetworkManager>.instance.isMultiplayer)
        {
            if (this.IsCharacterSelectedByTeamMate(characterID, playerID))
            {
                return;
            }
        }

        if (Singleton<NetworkManager>.instance.isMultiplayer)
        {
            // The choice is sent as a request property on the actor, not applied here.
            // `IN_GAME_KEY` marks requests made after the game has started.
            Hashtable propsToSet = new Hashtable { { Codes.TRY_SELECT_CHARACTER_KEY, characterID } };
            if (this.isGameStarted)
            {
                propsToSet[Codes.IN_GAME_KEY] = true;
            }
            // actor receive propertiesChanges 
            Singleton<NetworkManager>.instance.photonInstance.OpSetPropertiesOfActor(playerID, propsToSet);
        }
        else
        {
            ChooseCharacter(characterID);
        }
    }

    /// <summary>
    /// Returns false when `playerID` is not in `playersInRoom`. Otherwise it returns true only when
    /// someone else on the same team already has `characterID`.
    /// </summary>
    private bool IsCharacterSelectedByTeamMate(string characterID, int playerID)
    {
        var playersWithSelectedHero = playersInRoom.Where(p => p.CharacterName == characterID);
        PlayerInfo tryPlayer = playersInRoom.FirstOrDefault(p => p.ID == playerID);

        if (tryPlayer == null)
        {
            return false;
        }

        foreach (PlayerInfo player in playersWithSelectedHero)
        {
            if (player.Team == tryPlayer.Team && player.ID != tryPlayer.ID)
            {
                Debug.Log("Sorry " + tryPlayer.Name + " Hero " + characterID + " already selected by " + player.Name);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only West and East are recorded in the master arrays; any other team just gets the actor
    /// properties set.
    /// </summary>
    private void SetSlotAndTeamForPlayer(int slot, Team team, Player player)
    {
        if (team == Team.West)
        {
            this.westTeam[slot] = player.ID;
        }
        else if (team == Team.East)
        {
            this.eastTeam[slot] = player.ID;
        }
        var propToSet = new Hashtable()
        {
            { Codes.SLOT_NUMBER_KEY, slot },
            { Codes.TEAM_KEY, team }
        };
        Singleton<NetworkManager>.instance.photonInstance.OpSetPropertiesOfActor(player.ID, propToSet);
    }

    private void SetReadyForPlayer(bool isReady, int playerID)
    {
        Hashtable propsToSet = new Hashtable { { Codes.IS_READY_KEY, isReady } };
        Singleton<NetworkManager>.instance.photonInstance.OpSetPropertiesOfActor(playerID, propsToSet);
    }

    /// <summary>
    /// Unlike `Initialize`, this also clears `hasReceivedStartTime` before dropping the instance
    /// and unsubscribing its handlers.
    /// </summary>
    public static void DeactiveOld()
    {
        if (RoomLobbyLogic.instance != null)
        {
            RoomLobbyLogic.instance.hasReceivedStartTime = false;
            RoomLobbyLogic.instance.DeactiveOldRoomLogic();
        }
    }

    /// <summary>
    /// The old instance is unsubscribed before the constructor creates and registers the new one,
    /// so events are never handled twice.
    /// </summary>
    public static void Initialize()
    {
        if (RoomLobbyLogic.instance != null)
        {
            RoomLobbyLogic.instance.DeactiveOldRoomLogic();
        }
        new RoomLobbyLogic();
    }

    private void OnPlayerPropertiesChanged()
    {
        playersInRoom = Singleton<NetworkManager>.instance.GetPlayersInRoom();
        if (!isGameStarted)
        {
            // `All` is true for an empty list, so the Count > 0 check is needed to avoid starting
            // an empty room. A room already running the game is also skipped.
            if (playersInRoom.All(player => player.IsReady) && playersInRoom.Count > 0 && !Singleton<NetworkManager>.instance.CurrentRoom.IsGameRunning)
            {
                if (!HeadlessMasterClient.TestBots)
                {
                    StartLoadGame();
                }
            }
        }
        else
        {
            // Players who become ready after a deathmatch has started are added to the running
            // game.
            if (Singleton<NetworkManager>.instance.CurrentRoom.mode == GameMode.DeathMatch)
            {
                // New players are matched by hero ID against the start list. Only ready,
                // non-spectator players with a character are spawned.
                IEnumerable<PlayerInfo> playerInRoomReady =
                    FindAddedPlayers(PlayerManager.instance.PlayersInRoomOnStart, playersInRoom.Select(p => (IPlayer)p)).
                    Select(p => (PlayerInfo)p).
                    Where(p => p.IsReady && !string.IsNullOrEmpty(p.CharacterName) && !p.IsSpectator);
                
                if (playerInRoomReady.Any())
                {
                    foreach (PlayerInfo playerInfo in playerInRoomReady)
                    {
                        // Each latecomer gets the first free deathmatch team (5–12), then the
                        // whole updated list is broadcast to all clients.
                        playerInfo.Team = GetFreeTeamDeathMatchMode();
                        PlayerManager.instance.PlayersInRoomOnStart.Add(playerInfo);
                        PlayerManager.instance.SpawnHeroForPlayer(playerInfo);
                    }

                    var propsToSet = new Hashtable() { { Codes.ENUMERABLE_AVAILABLE_PLAYERS_KEY, PlayerManager.instance.PlayersInRoomOnStart.ToArray() } };
                    Singleton<NetworkManager>.instance.SendPlayerAndBotData(propsToSet);
                }
            }
        }
    }

    private void OnPlayerJoinEvent(object sender, PlayerLeftJoinEventArgs e)
    {
        if (e.player.IsSpectator)
        {
            return;
        }

        // Outside the lobby state, joins are processed only in deathmatch, where players can enter
        // a running game.
        if (GameStateManager.Current.Type != GameStateType.RoomLobby && Singleton<NetworkManager>.instance.CurrentRoom.mode != GameMode.DeathMatch)
        {
            return;
        }

        // A requested slot is kept if it is free; otherwise `FindRandomFreeSlot` picks one.
        if (e.player.SlotNumber >= 0 && IsSlotFree(e.player.Team, e.player.SlotNumber))
        {
            SelectSlot(e.player.Team, e.player.SlotNumber, e.player);
        }
        else
        {
            FindRandomFreeSlot(e.player);
        }

        AssignHeroID(e.player);

        // A character carried over from before is cleared if a teammate already holds it.
        if (!string.IsNullOrEmpty(e.player.CharacterName) && IsCharacterSelectedByTeamMate(e.player.CharacterName, e.player.ID))
        {
            SelectCharacterForHero(string.Empty, e.player.ID);
        }

        if (this.playersInRoom.Count == 0)
        {
            // set start at the future, by waiting time, 
            // for new game
            this.LoadTimeStart = Singleton<NetworkManager>.instance.ServerTimeInMilliSeconds + WaitingTime * 1000;
        }
        else
        {
            // started game - reset corutine
            this.LoadTimeStart = this.LoadTimeStart;
        }
    }

    private void OnPlayerLeftEvent(object sender, PlayerLeftJoinEventArgs e)
    {
        if (e.player.IsSpectator)
        {
            return;
        }

        // After the start, the leaving actor is marked as a bot in game rather than removed.
        if (this.isGameStarted)
        {
            Hashtable propsToSet = new Hashtable { { Codes.IS_BOT_KEY, true }, { Codes.IN_GAME_KEY, true } };
            Singleton<NetworkManager>.instance.photonInstance.OpSetPropertiesOfActor(e.player.ID, propsToSet);
        }
        else
        {
            this.playersInRoom = Singleton<NetworkManager>.instance.GetPlayersInRoom();

            this.availableHeroesForPlayers.Remove(e.player.ID);
            if (GameStateManager.Current.Type == GameStateType.RoomLobby || Singleton<NetworkManager>.instance.CurrentRoom.mode == GameMode.DeathMatch)
            {
                int leftSlot = e.player.SlotNumber;
                if (e.player.Team == Team.West)
                {
                    // Bounds-checked because a player who never got a slot can have a negative or
                    // out-of-range slot number.
                    if (leftSlot >= 0 && leftSlot < this.westTeam.Length)
                    {
                        this.westTeam[leftSlot] = -1;
                    }
                }
                else if (e.player.Team == Team.East)
                {
                    if (leftSlot >= 0 && leftSlot < this.eastTeam.Length)
                    {
                        this.eastTeam[leftSlot] = -1;
                    }
                }
                if (e.player.HeroID != -1)
                {
                    // The freed hero ID is appended at the end of the pool, so it is handed out
                    // only after the IDs that were never used.
                    this.availableHeroID.Add(e.player.HeroID);
                }

                // When the slave master client leaves, every other ready player is set back to not
                // ready.
                if (e.player.IsSlaveMasterClient)
                {
                    if (this.playersInRoom == null)
                    {
                        Debug.Log("Playerinfo null");
                        return;
                    }
                    foreach (PlayerInfo player in this.playersInRoom)
                    {
                        if (player == null)
                        {
                            Debug.Log("Playerinfo null");
                            return;
                        }
                        if (player.ID != e.player.ID && player.IsReady)
                        {
                            this.SetReadyForPlayer(false, player.ID);
                        }
                    }
                }
            }
            if (Singleton<NetworkManager>.instance.CurrentRoom.mode == GameMode.DeathMatch && GameStateManager.Current.Type != GameStateType.RoomLobby)
            {
                // Finds the player by hero ID, removes it from the start list, destroys its hero,
                // and broadcasts the shorter list.
                IPlayer player = PlayerManager.instance.PlayersInRoomOnStart.FirstOrDefault(p => p.HeroID == e.player.HeroID);
                PlayerManager.instance.PlayersInRoomOnStart.Remove(player);
                PlayerManager.instance.DestroyPlayer(EntityManager.instance.GetEntity(player.HeroID) as Hero);
                var propsToSet = new Hashtable()
                {
                    { Codes.ENUMERABLE_AVAILABLE_PLAYERS_KEY, PlayerManager.instance.PlayersInRoomOnStart.ToArray() }
                };
                Singleton<NetworkManager>.instance.SendPlayerAndBotData(propsToSet);
            }
        }
    }

    private bool IsSlotFree(Team team, int slot)
    {
        switch (team)
        {
            case Team.West:
                // Out-of-range slots and occupied slots (not -1) count as not free.
                return slot >= 0 && slot < this.westTeam.Length && this.westTeam[slot] == -1;
            case Team.East:
                return slot >= 0 && slot < this.eastTeam.Length && this.eastTeam[slot] == -1;
            default:
                return false;
        }
    }

    private void SelectSlot(Team team, int slot, Player player)
    {
        // Clears the player's previous seat on either team, stopping at the first match, so the
        // player never holds two seats.
        for (int i = 0; i < 5; i++)
        {
            if (this.westTeam[i] == player.ID)
            {
                this.westTeam[i] = -1;
                break;
            }
            else if (this.eastTeam[i] == player.ID)
            {
                this.eastTeam[i] = -1;
                break;
            }
        }

        this.SetSlotAndTeamForPlayer(slot, team, player);
    }

    private void FindRandomFreeSlot(Player player)
    {
        Room room = Singleton<NetworkManager>.instance.CurrentRoom;
        // Only modes where teams are free pick the first team by coin flip; arena, boss and coop
        // always try West first.
        bool isRandomTeam = room.mode != GameMode.BattleArena && room.mode != GameMode.BossMode && !room.IsCoop;
        Team firstTeamToCheck = isRandomTeam && Random.value < 0.5f ? Team.East : Team.West;
        // Falls back to the other team; if both are full, an error is logged and the player has no
        // slot.
        if (!this.TryFindSlotInTeam(firstTeamToCheck, player))
        {
            if (!this.TryFindSlotInTeam(firstTeamToCheck == Team.West ? Team.East : Team.West, player))
            {
                DebugManager.LogError("nie znaleziono slotu", this);
            }
        }
    }

    private bool TryFindSlotInTeam(Team team, Player player)
    {
        int[] teamToProcess = team == Team.West ? this.westTeam : this.eastTeam;
        // Only slots 0–2 are searched, in the order `Utilities.Shuffle` gives with a fixed seed of
        // 0.
        int[] slotsToCheck = new int[] { 0, 1, 2 };
        Utilities.Shuffle(slotsToCheck, 0);
        for (int i = 0; i < 3; i++)
        {
            if (teamToProcess[slotsToCheck[i]] == -1)
            {
                this.SetSlotAndTeamForPlayer(slotsToCheck[i], team, player);
                return true;
            }
        }
        return false;
    }

    private void AssignHeroID(Player player)
    {
        // Takes the front of the pool; an empty pool makes the index throw
        // `ArgumentOutOfRangeException`.
        int id = this.availableHeroID[0];
        this.availableHeroID.RemoveAt(0);
        Singleton<NetworkManager>.instance.photonInstance.OpSetPropertiesOfActor(player.ID, new Hashtable { { Codes.HERO_ID_KEY, id } });
    }

    public void StartLoadGame()
    {
        if (!NetworkManager.IsGameMaster)
        {
            Debug.LogError("Only GameMaster should call this");
        }

        // The flag is set before any other work, so a second call, from the coroutine or the ready
        // check, returns here.
        if (this.isGameStarted)
        {
            Debug.LogError("Game has already started");
            return;
        }

        PersistentSingleton<ServiceManager>.instance.SaveOutGameDataToLocalFile();

        isGameStarted = true;

        if (Singleton<NetworkManager>.instance.isMultiplayer)
        {
            PersistentSingleton<GUIManager>.instance.SelectedMapType = Singleton<NetworkManager>.instance.CurrentRoom.maptype;
            // In multiplayer the room is marked all-ready and the bot level is set from the room
            // tag before heroes and bots are prepared.
            Singleton<NetworkManager>.instance.SetRoomProperty(RoomState.AllPlayersReady, Codes.ROOM_CUSTOM_PROP_ROOM_STATE_KEY);
            Singleton<BotManager>.instance.SetBotsLevelFromRoomTag(Singleton<NetworkManager>.instance.CurrentRoom.tag);
        }

        // Random heroes are given before bots are prepared, to players who have not chosen one.
        bool hasBots = SetRandomHeroes();

        var mapFromScene = MapManager.instance.GetMapFromScene(MapName);
        // The bot limit is disabled for maps whose game mode is BattleArena, and always for
        // Map3xEnv.
        bool isBotLimitEnabled = mapFromScene.gameMode != GameMode.BattleArena;

        if (MapType == MapType.Map3x)
        {
            // Bot counts by map type: 6 for Map3x, 10 for Map5x5, 3 for Map3xEnv.
            BotManager.instance.Preinitialize(6, isBotLimitEnabled, BotsEnabled);
        }
        else if (MapType == MapType.Map5x5)
        {
            BotManager.instance.Preinitialize(10, isBotLimitEnabled, BotsEnabled);
        }
        else if (MapType == MapType.Map3xEnv)
        {
            BotManager.instance.Preinitialize(3, false, BotsEnabled);
        }
        
        // Deathmatch gives every player and bot its own team before the list is broadcast.
        if (mapFromScene.gameMode == GameMode.DeathMatch)
        {
            InitDeathMatchMode();
        }

        SendPlayerAndBotData();

        GameStateManager.GoToState(GameStateType.LoadingGame);
        timeLoadStarted = System.DateTime.Now;
    }

    private void InitDeathMatchMode()
    {
        int teamCounter = 0;
        
        var playersInRoom = Singleton<NetworkManager>.instance.GetPlayersInRoom();
        foreach (PlayerInfo player in playersInRoom)
        {
            // Players come first, then bots, counting up from team byte 5. Example: 2 players and
            // 3 bots get 5, 6, then 7, 8, 9.
            player.Team = (Team)(byte)(5 + teamCounter);
            teamCounter++;
        }

        var bots = BotManager.instance.GetBotsInRoom();
        foreach (PlayerInfo bot in bots)
        {
            bot.Team = (Team)(byte)(5 + teamCounter);
            teamCounter++;
        }
    }

    /// <summary>
    /// Returns the lowest deathmatch team (5–12) not used by anyone in the start list, or West when
    /// all eight are taken.
    /// </summary>
    private Team GetFreeTeamDeathMatchMode()
    {
        bool[] teamsBeingUsed = new bool[Assets._Client.TeamExtensions.TeamCount];
        
        foreach (IPlayer player in PlayerManager.instance.PlayersInRoomOnStart)
        {
            teamsBeingUsed[(int)(byte)player.Team] = true;
        }

        for (int i = 5; i <= 12; i++)
        {
            if (!teamsBeingUsed[i])
            {
                return (Team)(byte)i;
            }
        }

        Debug.Log("cant' find free team");
        return Team.West;
    }

    /// <summary>
    /// Logs in each bot with the service, then broadcasts the list with bots first and players
    /// after. The same list becomes the local `PlayersInRoomOnStart`.
    /// </summary>
    public void SendPlayerAndBotData()
    {
        var bots = Singleton<BotManager>.instance.GetBotsInRoom();
        foreach (var bot in bots)
        {
            PersistentSingleton<ServiceManager>.instance.LoginBot(bot);
        }

        var allPlayersInRoom = playersInRoom.ToList<IPlayer>(); //those are only interactive players
        var fullListOfIplayers = new List<IPlayer>(); //all interactive players + bots
        fullListOfIplayers.AddRange(Singleton<BotManager>.instance.GetBotsInRoom().Cast<IPlayer>());
        fullListOfIplayers.AddRange(allPlayersInRoom);

        var propsToSet = new Hashtable() { { Codes.ENUMERABLE_AVAILABLE_PLAYERS_KEY, fullListOfIplayers.ToArray() } };
        PlayerManager.instance.PlayersInRoomOnStart = fullListOfIplayers;
        Singleton<NetworkManager>.instance.SendPlayerAndBotData(propsToSet);
    }

    /// <summary>
    /// This and the four properties below read the room settings in multiplayer and the local menu
    /// or debug choices offline.
    /// </summary>
    private bool BotsEnabled
    {
        get
        {
            if (Singleton<NetworkManager>.instance.isMultiplayer)
            {
                return Singleton<NetworkManager>.instance.CurrentRoom.addBots;
            }
            else
            {
                return DebugManager.options[DebugOption.bots];
            }
        }
    }

    private DraftType DraftType
    {
        get
        {
            return Singleton<NetworkManager>.instance.isMultiplayer ?
                Singleton<NetworkManager>.instance.CurrentRoom.draft :
                PersistentSingleton<GUIManager>.instance.SelectedDraftType;
        }
    }

    private MapType MapType
    {
        get
        {
            return Singleton<NetworkManager>.instance.isMultiplayer ?
                Singleton<NetworkManager>.instance.CurrentRoom.maptype :
                PersistentSingleton<GUIManager>.instance.SelectedMapType;
        }
    }

    private string MapName
    {
        get
        {
            return Singleton<NetworkManager>.instance.isMultiplayer ?
                Singleton<NetworkManager>.instance.CurrentRoom.mapAsset :
                PersistentSingleton<GUIManager>.instance.SelectedMap;
        }
    }

    private GameMode gameMode
    {
        get
        {
            return Singleton<NetworkManager>.instance.isMultiplayer ?
                Singleton<NetworkManager>.instance.CurrentRoom.mode :
                MapManager.instance.GetMapFromScene(MapName).gameMode;
        }
    }

    private bool SetRandomHeroes()
    {
        bool containBots = false;
        // The hero name list is appended to itself, so in deathmatch each hero can be given at
        // random to at most two players.
        List<string> heroList = PersistentSingleton<InitDataManager>.instance.Heroes.Where(e => e.isUsedInGame).Select(p => p.entityName).ToList();
        heroList.AddRange(heroList);

        if (gameMode == GameMode.DeathMatch)
        {
            foreach (PlayerInfo player in playersInRoom)
            {
                containBots |= SetRandomHeroForPlayer(player, heroList);
            }
        }
        else
        {
            // Other modes keep separate pools per team and first remove every name that players
            // have already chosen.
            List<string> west = PersistentSingleton<InitDataManager>.instance.Heroes.Where(e => e.isUsedInGame).Select(p => p.entityName).ToList();
            List<string> east = PersistentSingleton<InitDataManager>.instance.Heroes.Where(e => e.isUsedInGame).Select(p => p.entityName).ToList();

            foreach (PlayerInfo playerInfo in playersInRoom)
            {
                if (!string.IsNullOrEmpty(playerInfo.CharacterName))
                {
                    // Any team other than West draws from the East pool.
                    heroList = playerInfo.Team == Team.West ? west : east;
                    string playerHeroName = playerInfo.CharacterName;
                    int deletedHeroIndex = heroList.IndexOf(playerHeroName);
                    if (deletedHeroIndex >= 0)
                    {
                        heroList.RemoveAt(deletedHeroIndex);
                    }
                    else
                    {
                        Debug.LogError("cant find hero");
                    }
                }

            }
            Utilities.Shuffle(west, 0);
            Utilities.Shuffle(east, 0);

            // The pools are shuffled with a fixed seed of 0, then each player without a character
            // takes from its team's pool. The method returns true if any player was given a hero.
            foreach (PlayerInfo playerInfo in playersInRoom)
            {
                heroList = playerInfo.Team == Team.West ? west : east;
                containBots |= SetRandomHeroForPlayer(playerInfo, heroList);
            }
        }


        return containBots;
    }

    /// <summary>
    /// Builds one pool without any hero that someone in the room already holds, regardless of team,
    /// then delegates to the two-argument overload.
    /// </summary>
    private void SetRandomHeroForPlayer(PlayerInfo player)
    {
        List<string> availableHeroes = PersistentSingleton<InitDataManager>.instance.Heroes.Where(e => e.isUsedInGame).Select(p => p.entityName).ToList();
        foreach (PlayerInfo playerInfo in playersInRoom)
        {
            if (!string.IsNullOrEmpty(playerInfo.CharacterName))
            {
                string playerHeroName = playerInfo.CharacterName;
                int deletedHeroIndex = availableHeroes.IndexOf(playerHeroName);
                if (deletedHeroIndex >= 0)
                {
                    availableHeroes.RemoveAt(deletedHeroIndex);
                }
                else
                {
                    Debug.LogError("cant find hero");
                }
            }

        }
        SetRandomHeroForPlayer(player, availableHeroes);
    }

    /// <summary>
    /// Does nothing and returns false for a player who already has a character. Otherwise it picks,
    /// selects and removes one name from `heroList`.
    /// </summary>
    private bool SetRandomHeroForPlayer(PlayerInfo playerInfo, List<string> heroList)
    {
        if (string.IsNullOrEmpty(playerInfo.CharacterName))
        {
            // The candidates are narrowed to the names the player reported; with no report, all
            // heroes marked `isUsedInGame` count.
            string[] availableHeroNames = this.availableHeroesForPlayers[playerInfo.ID] as string[];
            if (availableHeroNames == null)
            {
                availableHeroNames = PersistentSingleton<InitDataManager>.instance.Heroes.Where(e => e.isUsedInGame).Select(p => p.entityName).ToArray();
            }

            List<string> availableHeroes = new List<string>();
            foreach (string r in heroList)
            {
                if (availableHeroNames.Contains(r))
                {
                    availableHeroes.Add(r);
                }
            }
            if (availableHeroes.Count == 0)
            {
                Debug.Log("Too few heroes are UsedInGame");
                // This uses the same list object as `heroList`, so the shuffle below reorders the
                // caller's pool as well.
                availableHeroes = heroList;
            }

            // NOTICE Random without additional parameters will give the same result for all clients
            Utilities.Shuffle(availableHeroes, 0);

            string hero = string.Empty;

            // Takes the first candidate not held by a bot on the player's team; if all are held,
            // the last candidate is used. Example: candidates [B, C] with a bot on B gives C.
            for (int i = 0; i < availableHeroes.Count; i++)
            {
                hero = availableHeroes[i];
                if (!HasBotInTeamSelecetedThisHero(playerInfo.Team, hero))
                {
                    break;
                }
            }
            Debug.Log("Randomized " + hero + " for " + playerInfo.Name);
            SelectCharacterForHero(hero, playerInfo.ID);
            // Removing the pick from the shared pool keeps the next player on the same team from
            // drawing it.
            heroList.RemoveAt(heroList.IndexOf(hero));
            return true;
        }

        return false;
    }

    private void DeactiveOldRoomLogic()
    {
        // Static state is cleared first, so it is reset even when the manager or the network
        // instance is already gone.
        RoomLobbyLogic.instance = null;
        RoomLobbyLogic.RoomData = null;

        if (Singleton<NetworkManager>.instance == null)
        {
            return;
        }
        var photonGame = Singleton<NetworkManager>.instance.photonInstance;
        if (photonGame == null) return;

        photonGame.PlayerLeftEvent -= OnPlayerLeftEvent;
        photonGame.PlayerJoinEvent -= OnPlayerJoinEvent;
        if(photonGame.currentPhotonRoom == null) return;

        photonGame.currentPhotonRoom.PlayerPropertiesChanged -= OnPlayerPropertiesChanged;
    }

    private static IEnumerable<IPlayer> FindAddedPlayers(IEnumerable<IPlayer> old, IEnumerable<IPlayer> current)
    {
        // Players in `current` whose hero ID is not in `old`. Example: old {1, 2}, current {2, 3}
        // gives {3}; swapping the arguments gives the removed {1}.
        return current.Where(p => old.All(k => k.HeroID != p.HeroID));
    }

    private static IEnumerable<IPlayer> FindRemovedPlayers(IEnumerable<IPlayer> old, IEnumerable<IPlayer> current)
    {
        return FindAddedPlayers(current, old);
    }

    private static System.Collections.IEnumerator LeaveRoom()
    {
        yield return new WaitForSeconds(1);
        GameManager.instance.QuitGame();
    }

    private static System.Collections.IEnumerator WaitForPlayeExitToStartGame()
    {
        // Polls once per frame. When the room is empty, the game starts through whatever
        // `instance` is current at that moment.
        while (Singleton<NetworkManager>.instance.GetPlayersInRoom().Count != 0)
        {
            yield return 0;
        }
        RoomLobbyLogic.instance.StartLoadGame();
    }


    /// <summary>
    /// Sent as the `LOBBY_START_TEST` room command that `ProcessRoomCommands` handles.
    /// </summary>
    public static void SendBotsForTest(List<PlayerInfo> botsToTest)
    {
        var propsToSet = new ExitGames.Client.Photon.Hashtable() { { (byte)Codes.LOBBY_START_TEST, botsToTest.Cast<IPlayer>().ToArray() } };
        Singleton<NetworkManager>.instance.SendRoomCommands(propsToSet, false);
    }

    public static int GetDefaultSlot(bool online)
    {
        // A `SetSlot` value in PlayerPrefs overrides everything. Slot is value % 3 and team is
        // East above 2; for example, 4 gives slot 1 on East.
        if (PlayerPrefs.HasKey("SetSlot"))
        {
            int setSlot = PlayerPrefs.GetInt("SetSlot");
            return setSlot % 3;
        }

        if (online)
        {
            // Online, the slot is the user's index in the team lists of `RoomData`, or -1 when the
            // user is not listed.
            if (RoomData != null)
            {
                for (int i = 0; i < RoomData.FirstTeam.Length; i++)
                {
                    if (RoomData.FirstTeam[i] == ServiceManager.User.UserId)
                    {
                        return i;
                    }
                }
                for (int i = 0; i < RoomData.SecondTeam.Length; i++)
                {
                    if (RoomData.SecondTeam[i] == ServiceManager.User.UserId)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        // Unity's integer `Random.Range` excludes the upper bound, so offline this returns slot 0
        // or 1.
        return UnityEngine.Random.Range(0, 2);
    }

    public static Team GetDefaultTeam(bool online)
    {
        if (PlayerPrefs.HasKey("SetSlot"))
        {
            int setSlot = PlayerPrefs.GetInt("SetSlot");
            return setSlot > 2 ? Team.East : Team.West;
        }

        if (online)
        {
            if (RoomData != null)
            {
                for (int i = 0; i < RoomData.FirstTeam.Length; i++)
                {
                    if (RoomData.FirstTeam[i] == ServiceManager.User.UserId)
                    {
                        return Team.West;
                    }
                }
                for (int i = 0; i < RoomData.SecondTeam.Length; i++)
                {
                    if (RoomData.SecondTeam[i] == ServiceManager.User.UserId)
                    {
                        return Team.East;
                    }
                }
            }
            // Online with no match in `RoomData`, no team is assigned.
            return Team.None;
        }

        return UnityEngine.Random.value < 0.5f ? Team.East : Team.West;
    }

    public static float GetDefaultLevel(bool online)
    {
        if (ServiceManager.OutGameUserProfile != null)
        {
            float rating = 0;

            switch (Singleton<NetworkManager>.instance.CurrentRoom.tag)
            {
                case RoomTag.Tutorial:
                    rating = ServiceManager.OutGameUserProfile.SkillRating_RankedSolo;
                    break;
                case RoomTag.RankedDuel:
                    rating = ServiceManager.OutGameUserProfile.SkillRating_RankedSolo;
                    break;
                case RoomTag.RankedTeam:
                    rating = ServiceManager.OutGameUserProfile.SkillRating_RankedTeam;
                    break;
                case RoomTag.NonRankedDuel:
                    rating = ServiceManager.OutGameUserProfile.SkillRating_NonRankedSolo;
                    break;
                case RoomTag.NonRankedTeam:
                    rating = ServiceManager.OutGameUserProfile.SkillRating_NonRankedTeam;
                    break;
                default:
                    // Tags without their own rating use 1200. Tutorial rooms use the ranked solo
                    // rating.
                    rating = 1200;
                    break;
            }
            
            // Maps the rating onto 0–1 by dividing by 4500; for example, 1200 gives about 0.267.
            // Without a profile the level is 0.5.
            return Mathf.Clamp01(rating / 4500);
        }

        return 0.5f;
    }

    // Returns true if given slot is supposed to be occupied by bot. They did not join yet.
    public static bool IsSlotOccupiedByBot(Team team, int slot)
    {
        if (RoomData != null)
        {
            if (Singleton<NetworkManager>.instance.CurrentRoom.tag == RoomTag.Tutorial)
            {
                return false;
            }
            else if (team == Team.West)
            {
                // Seats past the number of listed players belong to bots. For example, a FirstTeam
                // of length 2 makes West slot 2 a bot seat.
                return RoomData.FirstTeam.Length <= slot;
            }
            else if (team == Team.East)
            {
                return RoomData.SecondTeam.Length <= slot;
            }
            else
            {
                // With `RoomData` present, any team other than West or East counts as
                // bot-occupied.
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns always the same bot name for this team and this lobby number between 0-4
    /// </summary>
    public static string GetBotNameForTeamAndSlot(Team team, int slot)
    {
        if (RoomLobbyLogic.RandomSeedForBotNames < 0)
        {
            return Names.botNames.RandomName;
        }

        // The index is seed + team byte × 5 + slot, so clients in the same room get the same name.
        // Example: seed 1234, team byte 1, slot 2 gives 1241.
        return Names.playerNames.GetRandomName(RoomLobbyLogic.RandomSeedForBotNames + (byte)team * 5 + slot);
    }

    public static HeroInitValues GetCharacterBotForTeamAndSlot(Team team, int slot)
    {
        // Wraps around with a modulo, so fewer shuffled heroes than six seats still gives a valid
        // entry.
        return RoomLobbyLogic.instance.randomizeCharacters[(((byte)team - 1) * 3 + slot) % RoomLobbyLogic.instance.randomizeCharacters.Length];
    }

    public static void UpdateCharactersForTeam(Team team, int slot, string character)
    {
        try
        {
            // When a player picks a hero that the shuffle gave to another seat of the same team,
            // it is swapped into the player's own seat. The bot that held it gets what was there,
            // so no bot shows the player's hero. Any exception is logged and not rethrown.
            if (slot != 0 && RoomLobbyLogic.instance.randomizeCharacters[(((byte)team - 1) * 3)].entityName == character)
            {
                Utilities.Swap(RoomLobbyLogic.instance.randomizeCharacters, (((byte)team - 1) * 3), (((byte)team - 1) * 3) + slot);
            }
            if (slot != 1 && RoomLobbyLogic.instance.randomizeCharacters[(((byte)team - 1) * 3 + 1)].entityName == character)
            {
                Utilities.Swap(RoomLobbyLogic.instance.randomizeCharacters, (((byte)team - 1) * 3 + 1), (((byte)team - 1) * 3) + slot);
            }
            if (slot != 2 && RoomLobbyLogic.instance.randomizeCharacters[(((byte)team - 1) * 3 + 2)].entityName == character)
            {
                Utilities.Swap(RoomLobbyLogic.instance.randomizeCharacters, (((byte)team - 1) * 3 + 2), (((byte)team - 1) * 3) + slot);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    public static bool HasBotSit(Team team, int slot)
    {
        if (!RoomLobbyLogic.instance.hasReceivedStartTime)
        {
            return false;
        }

        // A bot counts as seated once the remaining countdown falls below its sit time, but only
        // after a start time has been received.
        return RoomLobbyLogic.instance.sitTimes[(((byte)team - 1) * 3 + slot)] > RoomLobbyLogic.instance.MilisecondsToStartGame;
    }

    public static bool AllBotsAreReady()
    {
        // Without bots, and in tutorial rooms, bots never hold up the start.
        if (!RoomLobbyLogic.instance.BotsEnabled || Singleton<NetworkManager>.instance.CurrentRoom.tag == RoomTag.Tutorial)
        {
            return true;
        }
        Team team = Team.East;
        for (int i = 0; i < 3; i++)
        {
            // A bot seat that has not locked yet, meaning its lock time is still at or below the
            // remaining countdown, makes this false. Example: lock 52000 with 55000 ms left.
            if (RoomLobbyLogic.IsSlotOccupiedByBot(team, i)
                && RoomLobbyLogic.instance.lockTimes[((byte)team - 1) * 3 + i] <= RoomLobbyLogic.instance.MilisecondsToStartGame)
            {
                return false;
            }
        }
        team = Team.West;
        for (int i = 0; i < 3; i++)
        {
            if (RoomLobbyLogic.IsSlotOccupiedByBot(team, i)
                && RoomLobbyLogic.instance.lockTimes[((byte)team - 1) * 3 + i] <= RoomLobbyLogic.instance.MilisecondsToStartGame)
            {
                return false;
            }
        }
        return true;
    }

    public static bool HasBoLocked(Team team, int slot)
    {
        // True once the remaining countdown drops below this seat's lock time.
        return RoomLobbyLogic.instance.lockTimes[(((byte)team - 1) * 3 + slot)] > RoomLobbyLogic.instance.MilisecondsToStartGame;
    }

    public static bool HasFailedSelectedHero(Team team, int slot)
    {
        // Reads the per-seat flag that the constructor resets to false and
        // `SetFailedSelectedHeroForBot` sets.
        return RoomLobbyLogic.instance.hasBotSelectedHero[(((byte)team - 1) * 3 + slot)];
    }

    public static void SetFailedSelectedHeroForBot(Team team, int slot)
    {
        RoomLobbyLogic.instance.hasBotSelectedHero[(((byte)team - 1) * 3 + slot)] = true;
    }

    public static bool HasBotInTeamSelecetedThisHero(Team team, string hero)
    {
        for (int i = 0; i < 3; i++)
        {
            // Only the three bot seats 0–2 of the given team are checked, and only those that
            // `IsSlotOccupiedByBot` reports.
            if (RoomLobbyLogic.IsSlotOccupiedByBot(team, i) && hero == RoomLobbyLogic.GetCharacterBotForTeamAndSlot(team, i).entityName)
            {
                return true;
            }
        }
        return false;
    }

}
