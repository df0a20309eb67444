/*
 * Builds and spawns the AI-controlled heroes that fill a match up to its player count.
 * PreinitializeBots counts the humans on each team and queues hero choices through ChoseBots. It
 * then creates one PlayerInfo per bot with a team, a free slot, a lobby character, a name, a level
 * and randomized bomb, potion and gear. SpawnBotHero later turns such an entry into a hero at its
 * slot's spawn point. The level set through SetBotsLevel, SetBotsLevelFromRoomTag or
 * SetBotsDifficulty is read while those entries are built, so it has to be set before
 * Preinitialize. The Commands class and two debug console commands start or stop the AI of heroes
 * that have a HeroMasterController.
 */
using UnityEngine;
using Photon;
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

using Assets._Manager;
using Assets._Client;
using Assets._Others;
using Assets._AI;
using Assets._Skins;
using Assets._Controllable.BasicEntity;
using Assets._Controllable;
using Assets._Controllable.Tasks;
using Assets._Controller;
using Assets._OutGame;

using System.Linq;
using Assets.maps;
using Assets._Audio;

public class BotManager : Singleton<BotManager>
{
    public const string BotPassword = "BOT_PASSWORD_PLACEHOLDER";
    public const string BotLoginPrefix = "[Bot]";
    public static float MinBotsLevel;
    public static float MaxBotsLevel = 1f;

    public enum BotsDifficulty
    {
        /// <summary>
        /// Easy starts at 1, so Medium is 2 and Hard is 3; SetBotsDifficulty maps them to bot
        /// levels 0, 0.5 and 1.
        /// </summary>
        Easy = 1, Medium, Hard
    }

    /// <summary>
    /// Raised as the last step of SpawnBotHero, after the hero and its controller are initialized
    /// and, on the game master, after its AI has started.
    /// </summary>
    public event Action<Hero> onBotSpawn;

    /// <summary>
    /// Counter behind bot hero IDs. Each bot gets 10 plus the value before the increment, so the
    /// first bots get 80, 81 and 82, and the counter is never reset here.
    /// </summary>
    int botId = 70;

    public CustomReactsInMode[] modesAI;
    public Reactable[] reactableLinks;
    public BotShopList[] botsShopLists;

    public BotsCache Cache { get; private set; }

    [Header("Difficulty settings")]
    [Range(0,3)]
    public float easiestBotTickDuration;
    [Range(0,3)]
    public float hardestBotTickDuratoin;

    public BotsDifficulty CurrentBotsDifficulty { get; private set; }

    /// <summary>
    /// Taken slot numbers per team. PreinitializeBots rebuilds them from the humans, and
    /// GetAndOccupySlot extends them as bots are added.
    /// </summary>
    List<int> westSlotsOccupied = new List<int>(5);
    List<int> eastSlotsOccupied = new List<int>(5);

    [SerializeField]
    Reactable[] _customSubAI;

    public CustomReact[] customAI
    {
        get
        {
            // Takes the first entry whose gameMode matches the mode of the last loaded map; with
            // no match an empty array is returned rather than null.
            CustomReactsInMode crim = modesAI.FirstOrDefault(c => c.gameMode == MapManager.instance.LastLoadedMap.gameMode);
            if (crim != null)
                return crim.customReacts;
            else
                return new CustomReact[0];
        }
    }

    public Reactable defaultAI
    {
        get
        {
            // Same lookup as customAI, but no matching mode yields null, so callers must handle a
            // missing default.
            CustomReactsInMode crim = modesAI.FirstOrDefault(c => c.gameMode == MapManager.instance.LastLoadedMap.gameMode);
            if (crim != null)
                return crim.defaultReact;
            else
                return null;
        }
    }

    /// <summary>
    /// Bot entries of the current room. PreinitializeBots and ReceiveBotData replace the whole
    /// list, and GetBotsInRoom hands out this same list.
    /// </summary>
    List<Assets._Client.PlayerInfo> bots = new List<PlayerInfo>();

    /// <summary>
    /// Hero choices made by ChoseBots. PreinitializeBots only refills the queue when it is empty
    /// and stops creating bots once it is empty.
    /// </summary>
    Queue<HeroInitValues> botsToSpawn = new Queue<HeroInitValues>(10);
    /// <summary>
    /// A bot level in the range 0 to 1, or -1, which makes every bot roll its own random level when
    /// it is created.
    /// </summary>
    float _botsLevel = -1;

    void Start()
    {
		// Registers the console commands handled by TestBots and DisableAI further down.
		DebugConsole.RegisterCommand("testbots", TestBots);
        DebugConsole.RegisterCommand("disableAI", DisableAI);
    }

    public List<PlayerInfo> GetBotsInRoom()
    {
        return bots;
    }

    public Reactable[] CustomSubAI
    {
        get
        {
            // A null serialized array becomes an empty one, so callers can iterate without a null
            // check.
            return _customSubAI ?? new Reactable[0];
        }
    }

    public void SetBotsLevel(float level)
    {
        // Clamps to 0 to 1: -0.3 becomes 0 and 1.7 becomes 1, so this setter can never select the
        // -1 random mode.
        level = level < 0 ? 0 : level;
        level = level > 1 ? 1 : level;

        _botsLevel = level;
    }

    public void SetBotsLevelFromRoomTag(QuickgameData.RoomTag tag)
    {
        // Any tag other than the three bot tags gives -1, so each bot then rolls a random level in
        // PreinitializeBots.
        switch (tag)
        {
            case QuickgameData.RoomTag.EasyBots:
                _botsLevel = 0;
                break;
            case QuickgameData.RoomTag.NormalBots:
                _botsLevel = 0.5f;
                break;
            case QuickgameData.RoomTag.HardBots:
                _botsLevel = 1f;
                break;
            default:
                _botsLevel = -1f;
                break;
        }
    }

    public void SetBotsDifficulty(BotsDifficulty botsDifficulty)
    {
        Debug.Log("Bots difficulty: " + botsDifficulty);
        this.CurrentBotsDifficulty = botsDifficulty;

        // CurrentBotsDifficulty is stored even for a value outside these cases; in that case the
        // level keeps its previous value.
        switch (botsDifficulty)
        {
            case BotManager.BotsDifficulty.Easy:
                SetBotsLevel(0);
                break;
            case BotManager.BotsDifficulty.Medium:
                SetBotsLevel(0.5f);
                break;
            case BotManager.BotsDifficulty.Hard:
                SetBotsLevel(1);
                break;
        }
    }

    internal void SpawnBotHero(PlayerInfo botInfo)
    {
        Team team = botInfo.Team;
        // The spawn point is picked by the bot's slot number. A team with no more hero spawns than
        // that number gets a warning and no hero.
        List<Vector3> spawnsForTeam = EntityManager.instance.spawn[team][EType.Hero];

        if (spawnsForTeam == null || spawnsForTeam.Count <= botInfo.SlotNumber)
        {
            Debug.LogWarning("Bad count of spawns for team " + team);
            return;
        }
        Vector3 res = spawnsForTeam[botInfo.SlotNumber];

        // The hero is placed turned 180 degrees around this manager's up axis.
        Hero hero = (Hero)Instantiate(PlayerManager.instance.prefab, res, Quaternion.AngleAxis(180, transform.up));

        IEntityController newController;
        string namePostfix;
        GetAIorNetworkController(hero, botInfo, out newController, out namePostfix);

        HeroInitValues values = PrepareInitValuesForBot(botInfo);
        // The armor from the bot's own parameters is replaced by one that PlayerManager chooses to
        // differ from the local player's armor.
        values.SkinParams.armor = PlayerManager.instance.FindDifferentArmorThanLocal(PlayerManager.instance.InputPlayer, botInfo);

        hero.Initialize(newController, values, botInfo.Team, botInfo.HeroID);
        hero.EntityName = botInfo.Name;
        hero.name = hero.EntityName + namePostfix;
        hero.SpawnPoint = res;

        // The controller is initialized only after hero.Initialize, the name and the spawn point
        // are all set.
        newController.Initialize();

        // Only the game master received a HeroMasterController, so the cast holds only there and
        // only there the AI starts; other clients run the hero through the slave controller.
        if (PlayerManager.instance.IsGameMaster)
            (newController as HeroMasterController).RunAI();

        if (onBotSpawn != null)
        {
            onBotSpawn(hero);
        }
    }

    private static HeroInitValues PrepareInitValuesForBot(PlayerInfo botInfo)
    {
        // The init values looked up by character name pass through ObjectCopier.DeepCopy before
        // the bot's own HeroParams replace their SkinParams.
        HeroInitValues values = (HeroInitValues)ObjectCopier.DeepCopy(PersistentSingleton<InitDataManager>.instance.GetHeroInitValuesByName(botInfo.CharacterName));

        values.SkinParams = botInfo.HeroParams;
        return values;
    }

    private static void GetAIorNetworkController(Hero hero, PlayerInfo botInfo, out IEntityController controller, out string namePostfix)
    {
        // The game master takes the master controller and a "_Local>>" suffix, other clients the
        // slave controller and "_Remote>>"; both suffixes end with the character name.
        if (PlayerManager.instance.IsGameMaster)
        {
            controller = hero.GetComponentInChildren<HeroMasterController>();
            namePostfix = "_Local>>" + botInfo.CharacterName;
        }
        else
        {
            controller = hero.GetComponentInChildren<HeroSlaveController>();
            namePostfix = "_Remote>>" + botInfo.CharacterName;
        }
    }

    internal void Preinitialize(int maxPlayers, bool doubleTeam = true, bool botsEnabled = false)
    {
        // Bot entries are built only when bots are enabled and the headless TestBots mode is off.
        // The cache component is added on every call in either case.
        if (botsEnabled && !HeadlessMasterClient.TestBots)
        {
            PreinitializeBots(maxPlayers, doubleTeam);
        }

        Cache = gameObject.AddComponent<BotsCache>().Initialize();
    }

    private void PreinitializeBots(int maxPlayers, bool doubleTeam)
    {
        bots = new List<PlayerInfo>();

        int eastCount = 0;
        int westCount = 0;

        int botsToCreate;

        ICollection<PlayerInfo> playersInRoom = new List<PlayerInfo>();

        bool isCoop = false;

        if (NetworkManager.instance.isMultiplayer)
        {
            playersInRoom = NetworkManager.instance.GetPlayersInRoom();
            // Bots fill the gap between maxPlayers and the humans, so 6 slots with 2 humans give 4
            // bots; a full room gives zero or less, and the loop below then does not run.
            botsToCreate = maxPlayers - playersInRoom.Count;

            isCoop = NetworkManager.instance.CurrentRoom.IsCoop;
        }
        else
        {
            // The local player is the only human here, so single player creates maxPlayers minus
            // one bots.
            playersInRoom.Add(NetworkManager.instance.LocalPlayer as PlayerInfo);
            botsToCreate = maxPlayers - playersInRoom.Count; // for single player create only bots
        }

        // A queue left over from an earlier call is reused and not chosen again.
        if (botsToSpawn.Count == 0)
        {
            ChoseBots(playersInRoom, botsToCreate);
        }

        // The slot lists are rebuilt from scratch so that entries from an earlier room do not
        // block slot numbers.
        eastSlotsOccupied.Clear();
        westSlotsOccupied.Clear();

        // Humans are counted and their slots and characters are registered before any bot is
        // placed, so bots only take free slots. Any team other than East counts as West.
        foreach (PlayerInfo player in playersInRoom)
        {
            if (player.Team == Team.East)
            {
                eastCount++;
                eastSlotsOccupied.Add(player.SlotNumber);
            }
            else
            {
                westCount++;
                westSlotsOccupied.Add(player.SlotNumber);
            }

            RoomLobbyLogic.UpdateCharactersForTeam(player.Team, player.SlotNumber, player.CharacterName);
        }

        for (int i = 0; i < botsToCreate; i++)
        {
            if (botsToSpawn.Count == 0)
            {
                break;
            }

            PlayerInfo botInfo = new PlayerInfo
            {
                HeroParams = new HeroParams(),
                IsBot = true
            };

            // A bot joins East only while East has fewer members and doubleTeam is set, and ties
            // go West. With 1 human in West, the bots go East, West, East; without doubleTeam
            // every bot goes West.
            if (eastCount < westCount && doubleTeam)
            {
                eastCount++;
                botInfo.Team = Team.East;
            }
            else
            {
                westCount++;
                botInfo.Team = Team.West;
            }

            // Level -1 means each bot rolls its own value between 0 and 1.
            botInfo.Level = _botsLevel >= 0 ? _botsLevel : UnityEngine.Random.Range(0, 1f);
            botInfo.SlotNumber = GetAndOccupySlot(botInfo.Team);
            // The character depends on team and slot, so it must be looked up after
            // GetAndOccupySlot.
            botInfo.CharacterName = RoomLobbyLogic.GetCharacterBotForTeamAndSlot(botInfo.Team, botInfo.SlotNumber).entityName;
            
            // In coop, East bots get a random name from the pool and keep the configured level.
            // Other bots get the lobby name for their slot, and in coop also a random level that
            // overrides any configured one.
            if (isCoop && botInfo.Team == Team.East)
            {
                botInfo.Name = Names.botNames.RandomName;
            }
            else
            {
                botInfo.Name = RoomLobbyLogic.GetBotNameForTeamAndSlot(botInfo.Team, botInfo.SlotNumber);

                if (isCoop)
                {
                    botInfo.Level = UnityEngine.Random.Range(0, 1f);
                }
            }
            botInfo.HeroID = 10 + botId++;

            // Every bot gets a random bomb and the default potion; RandomizeSkin then may also
            // change its armor and weapon.
            RadomizeHeroParams(botInfo.HeroParams);
            RandomizeSkin(botInfo);

            bots.Add(botInfo);
        }
    }

    public static void RadomizeHeroParams(HeroParams heroParams)
    {
        RandomizeBomb(heroParams);
        // The potion is always the default one from InitDataManager and is not randomized.
        heroParams.potion = PersistentSingleton<InitDataManager>.instance.DefaulHeroPotion;
    }

    private static void RandomizeBomb(HeroParams heroParams)
    {
        var availableBombs = InitDataManager.instance.OutGameInventoryItems.Where(item => item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Bomb);
        // Range with int bounds excludes the upper bound, so each bomb among the out-game
        // inventory items is equally likely.
        EquipmentItem randomBomb = availableBombs.ElementAtOrDefault(UnityEngine.Random.Range(0, availableBombs.Count()));
        heroParams.bomb = randomBomb.InGameItemId;
    }

    public static void RandomizeSkin(PlayerInfo info)
    {
        // Runs with a 25% chance; otherwise armor and weapon keep the values they already have.
        if (UnityEngine.Random.value < 0.25f)
        {
            IEnumerable<EquipmentItem> availableItems = InitDataManager.instance.OutGameInventoryItems.Where(item => item.HeroDefId == info.CharacterName);

            List<EquipmentItem> availableArmors = new List<EquipmentItem>();
            List<EquipmentItem> availableWeapons = new List<EquipmentItem>();

            foreach (EquipmentItem item in availableItems)
            {
                if (item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Armor)
                    availableArmors.Add(item);
                else if (item.ItemType == Galmetec.ServerEngine.Client.Model.EquipmentItemType.Weapon)
                    availableWeapons.Add(item);
            }

            // Armor and weapon are drawn independently from the character's own items, and a type
            // with no items keeps its earlier value.
            if (availableArmors.Count > 0)
                info.HeroParams.armor = availableArmors[UnityEngine.Random.Range(0, availableArmors.Count)].HeroParam;

            if (availableWeapons.Count > 0)
                info.HeroParams.weapon = availableWeapons[UnityEngine.Random.Range(0, availableWeapons.Count)].HeroParam;
        }
    }

    internal void ReceiveBotData(List<PlayerInfo> bots)
    {
        // Stores the given list itself, which GetBotsInRoom then returns.
        this.bots = bots;
    }

    int GetAndOccupySlot(Team team)
    {
        // Returns the lowest number not yet taken and marks it as taken: with slots {0, 2} taken
        // it gives 1, and the next call gives 3.
        List<int> slotsForTeam = (team == Team.East ? eastSlotsOccupied : westSlotsOccupied);
        int number = 0;

        while (slotsForTeam.Contains(number))
            number++;

        slotsForTeam.Add(number);

        return number;
    }

    /// <summary>
    /// Choses heroes to spawn but does not call NetworkManager
    /// </summary>
    public void ChoseBots(ICollection<PlayerInfo> players, int count)
    {
        // Builds a pool of in-game heroes keyed by entity name and removes the characters the
        // players already have. It then draws count heroes into the queue without repeating one.
        HeroInitValues[] availableHerosInitValues = InitDataManager.instance.Heroes;

        Dictionary<string, HeroInitValues> avalibleCharacters = new Dictionary<string, HeroInitValues>(availableHerosInitValues.Length);

        for (int i = 0; i < availableHerosInitValues.Length; i++)
        {
            if(availableHerosInitValues[i].isUsedInGame)
                avalibleCharacters.Add(availableHerosInitValues[i].entityName, availableHerosInitValues[i]);
        }

        foreach (PlayerInfo player in players)
        {
            avalibleCharacters.Remove(player.CharacterName);
        }

        List<string> keys = new List<string>(avalibleCharacters.Keys);

        for (int i = 0; i < count; ++i)
        {
            // The key list and the dictionary shrink together, so their counts match. Once the
            // pool is empty, Range(0, 0) returns 0, which equals keys.Count and leads to the
            // fallback.
            int randKey = UnityEngine.Random.Range(0, avalibleCharacters.Keys.Count);
            if (randKey >= keys.Count)
            {
                Debug.LogWarning("Not enough available heroes");
                // With no fresh hero left, an already queued one is repeated, cycling by i; with
                // none queued (the players took every hero), a hero of the game is repeated.
                botsToSpawn.Enqueue(botsToSpawn.Count > 0 ? botsToSpawn.ElementAt(i % botsToSpawn.Count) : availableHerosInitValues.First(hero => hero.isUsedInGame));
                continue;
            }

            string characterName = keys[randKey];
            // Removing the name from both the key list and the dictionary ensures no hero is drawn
            // twice.
            keys.RemoveAt(randKey);

            botsToSpawn.Enqueue(avalibleCharacters[characterName]);
            avalibleCharacters.Remove(characterName);
        }
    }

    public static class Commands
    {
        public static void EnableBots()
        {
            try
            {
                // Restarts only stopped AI, and only on heroes whose entity ID matches a player
                // flagged IsBot among the players present at start. Any exception is logged, and
                // the remaining heroes are then skipped.
                foreach (HeroMasterController botController in botControllers.Where(c => !c.heroAI.AIReactor.enabled))
                {
                    if (PlayerManager.instance.PlayersInRoomOnStart.Any(player => player.HeroID == botController.Entity.Id && player.IsBot))
                        botController.heroAI.RunAI();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public static void DisableBots()
        {
            try
            {
                foreach (HeroMasterController botController in botControllers.Where(c => c.heroAI.AIReactor.enabled))
                {
                    // After stopping the AI, the move target is set to the hero's current position
                    // so that it stands still instead of finishing its last move.
                    botController.heroAI.StopAI();
                    var hero = botController.Entity as IHeroControllable;
                    if (hero != null)
                        hero.MoveTargetPosition = hero.Position;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        private static IEnumerable<HeroMasterController> botControllers
        {
            get
            {
                // Every hero entity whose controller is a HeroMasterController. Heroes with
                // another controller type are left out.
                return EntityManager.instance.GetEntitiesOfType(EType.Hero)
                    .Select(e => e.Controller)
                    .OfType<HeroMasterController>();
            }
        }
    }

    static object TestBots(string[] args)
    {
        // The screen lives on a new object kept across scene loads, and the console is closed so
        // that the screen is visible.
        GameObject go = new GameObject("testbots");
        go.AddComponent<TestBotsScreen>();
        DontDestroyOnLoad(go);
        DebugConsole.IsOpen = false;
        return "OK";
    }


    static object DisableAI(string[] args)
    {
        StringBuilder sb = new StringBuilder();

        IEnumerable<Entity> entities;
        // With fewer than two arguments ElementAtOrDefault gives null, which selects every hero;
        // 'east' and 'west' limit the heroes to one team.
        switch (args.ElementAtOrDefault(1))
        {
            case null:
            case "":
                entities = EntityManager.instance.GetEntitiesOfType(EType.Hero);
                break;
            case "east":
                entities = EntityManager.instance.GetEntitiesOfType(Team.East, EType.Hero);
                break;
            case "west":
                entities = EntityManager.instance.GetEntitiesOfType(Team.West, EType.Hero);
                break;
            default:
                return "Wrong argument. Accepting empty, 'east', 'west'";
        }


        foreach (Entity item in entities)
        {
            try
            {
                var controller = item.Controller;
                var heroController = (controller as HeroMasterController);
                if (heroController != null)
                {
                    var ai = heroController.heroAI.AIReactor;
                    if (ai.enabled)
                    {
                        // This turns off the reactor component directly, unlike DisableBots, which
                        // calls StopAI and resets the move target.
                        ai.enabled = false;
                        sb.Append(item.name).Append(" AI disabled.").AppendLine();
                    }
                    else
                    {
                        sb.Append(item.name).Append(" AI was not enabled.").AppendLine();
                    }
                }
                else
                {
                    sb.Append(item.name).Append(" disabling AI failed.").AppendLine();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        // The per-hero report built up in the StringBuilder is returned as the command result.
        return sb;
    }

    public static string GetDataBaseName(PlayerInfo botInfo)
    {
        // Prefix, character name and the level scaled to 0 to 9 as two digits: level 1 for
        // character X gives "[Bot]X09", and level 0 gives "[Bot]X00".
        return BotLoginPrefix + botInfo.CharacterName + (botInfo.Level * 9.0f).ToString("00");
    }
}
