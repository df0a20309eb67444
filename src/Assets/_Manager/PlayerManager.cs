/*
 * Holds the per-match player state. It spawns a hero for each player in PlayersInRoomOnStart,
 * sending bots to BotManager, and gives each hero a master or slave controller depending on
 * whether this instance is game master. When the spawned hero belongs to the local player, it
 * keeps that hero's input dispatcher, and LocalHero, LocalHeroTeam and InputDispatcher are all
 * derived from it. PlayersInRoomOnStart must be assigned before Initialize, because both spawning
 * and CachePlayersData walk it. Update ticks the dispatcher every frame, UpdateScore totals kills
 * from the live hero lists, and Start registers the debug console commands.
 */
using Assets._Client;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Controller;
using Assets._Controller.Dispatcher;
using Assets._Debug;
using Assets._GUI;
using Assets._Manager.EntityPool;
using Assets._Utility;
using Assets.game;
using Assets.maps;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets._Manager
{
   class PlayerManager : Singleton<PlayerManager>
   {
      /// <summary>
      /// Signature for shop-entry listeners, combined into EnteredShopDelegate through
      /// AddEnteredShopDelegate and RemoveEnteredShopDelegate.
      /// </summary>
      public delegate void EnteredShop();
      /// <summary>
      /// Raised only through CallOnLocalHeroSet, and only while a local hero exists.
      /// </summary>
      public event System.Action onLocalHeroSet;
      public event Action<Hero> onPlayerSpawn;
      public event Action<Hero> onPlayerDestroy;
      public event Action onPlayersInitialized;

      public Hero prefab;
      /// <summary>
      /// Static backing field for HeroContainer, shared by every instance and reset in OnDestroy so
      /// the next access builds a fresh container.
      /// </summary>
      public static Transform _heroContainer;
      private EnteredShop EnteredShopDelegate;

      /// <summary>
      /// Kill totals per side, zeroed by Initialize and recomputed from scratch by UpdateScore.
      /// </summary>
      private int score_east, score_west;

      private bool isGodModeOn = false;
      /// <summary>
      /// Assigned in SpawnHeroForPlayer only for the local player's hero; until then LocalHero is
      /// null and Update does nothing.
      /// </summary>
      private IHeroInputDispatcher inputDispatcher;

      public static Transform HeroContainer
      {
         get
         {
            // Creates an empty root object named _Heroes on first use, or again after the old one
            // was destroyed, because Unity's == null is also true for destroyed objects.
            if (_heroContainer == null)
            {
               _heroContainer = new GameObject("_Heroes").transform;
            }
            return _heroContainer;
         }
      }

      private string playerName = "";

      public string PlayerName
      {
         get { return playerName; }
         // Writes the name through to NetworkManager's local player and its Photon instance, so
         // both must exist before this setter runs.
         set
         {
            playerName = value;

            Singleton<NetworkManager>.instance.LocalPlayer.Name = playerName;
            Singleton<NetworkManager>.instance.photonInstance.PlayerName = playerName;
         }
      }

      #region init

      public void CallOnLocalHeroSet()
      {

         // Needs both a subscriber and a local hero; without a hero the event is skipped.
         if (onLocalHeroSet != null && LocalHero != null)
         {
            onLocalHeroSet();
         }
      }

      /// <summary>
      /// The players captured when the room started. Hero spawning, end-of-match caching and
      /// hero-based pool sizing all iterate this collection.
      /// </summary>
      internal ICollection<IPlayer> PlayersInRoomOnStart
      {
         get;
         set;
      }

      public void Start()
      {
         // Remote commands also receive the caller's HeroMasterController. Several names are
         // aliases for one handler: kill/suicide, r/respawn, t/teleport, h/heal and cd/cooldown.
         DebugConsole.RegisterRemoteCommand("suicide", Suicide);
         DebugConsole.RegisterRemoteCommand("kill", Suicide);
         DebugConsole.RegisterRemoteCommand("nextLevel", NextLevel);
         DebugConsole.RegisterRemoteCommand("godmode", GodMode);
         DebugConsole.RegisterRemoteCommand("ownermode", OwnerMode);
         DebugConsole.RegisterRemoteCommand("powerBoost", PowerBoost);
         DebugConsole.RegisterRemoteCommand("speedBoost", SpeedBoost);
         DebugConsole.RegisterRemoteCommand("stunBoost", StunBoost);
         DebugConsole.RegisterRemoteCommand("speedDebuff", SpeedDebuff);
         DebugConsole.RegisterRemoteCommand("respawn", Respawn);
         DebugConsole.RegisterRemoteCommand("r", Respawn);
         DebugConsole.RegisterRemoteCommand("teleport", Teleport);
         DebugConsole.RegisterRemoteCommand("t", Teleport);
         DebugConsole.RegisterRemoteCommand("heal", Heal);
         DebugConsole.RegisterRemoteCommand("h", Heal);
         DebugConsole.RegisterRemoteCommand("cooldown", ResetCooldown);
         DebugConsole.RegisterRemoteCommand("cd", ResetCooldown);
         DebugConsole.RegisterRemoteCommand("redirectdmg", RedirectDmg);
         DebugConsole.RegisterRemoteCommand("randomitems", AddRandomItems);
         DebugConsole.RegisterRemoteCommand("clearinventory", ClearInventory);


         // These three only read local state, so they are plain commands that take just the
         // argument array.
         DebugConsole.RegisterCommand("showinventory", ShowInventory);
         DebugConsole.RegisterCommand("showconsumable", ShowConsumableInventory);
         DebugConsole.RegisterCommand("showplayer", ShowPlayer);

      }

      private static object ShowPlayer(string[] args)
      {
         return Singleton<NetworkManager>.instance.LocalPlayer.ToString();
      }

      /// <summary>
      /// Starts with a capacity line, then adds " : " after every slot, with the item id before it
      /// for occupied slots; empty slots still add the separator, so slot positions can be counted.
      /// </summary>
      private static object ShowConsumableInventory(string[] args)
      {
         // Needs the local hero's dispatcher to be set; InputDispatcher is null until
         // SpawnHeroForPlayer assigns it.
         var cinv = InputDispatcher.Hero.ConsumableInventory;
         var resp = "Consumables capacity: " + cinv.Capacity + "\n";
         foreach (var slot in cinv.Slots)
         {
            if (slot.Item != null)
            {
               resp += slot.ItemId;
            }
            resp += " : ";
         }
         return resp;
      }

      private static object ShowInventory(string[] args)
      {
         var inventory = InputDispatcher.Hero.Inventory;
         var resp = string.Empty;
         resp += "inventory capacity: " + inventory.Capacity + "\n";
         foreach (var slot in inventory.Slots)
         {
            if (slot.Item != null)
            {
               resp += slot.ItemId;
            }
            resp += " : ";
         }
         return resp;

      }

      private static object ClearInventory(string[] args, HeroMasterController controller)
      {
         // Without a controller, the arguments are passed to DebugManager.RemoteCommand and its
         // result is returned unchanged.
         if (controller == null)
         {
            return DebugManager.RemoteCommand(args);
         }
         ((IHeroControllable)controller.Entity).Inventory.Clear();
         return "Cleared inventory";
      }

      private static object AddRandomItems(string[] args, HeroMasterController controller)
      {
         return string.Empty;
      }

      #endregion
      #region shopEvents
      public void AddEnteredShopDelegate(EnteredShop enterShop)
      {
         // += also works when the field is still null, so adding needs no check.
         EnteredShopDelegate += enterShop;
      }
      public void RemoveEnteredShopDelegate(EnteredShop enterShop)
      {
         if (EnteredShopDelegate != null)
            EnteredShopDelegate -= enterShop;
      }

      #endregion
      #region debug command implementations

      private static object ResetCooldown(string[] args, HeroMasterController controller)
      {
         return "cooldown reset";
      }

      private static object RedirectDmg(string[] args, HeroMasterController controller)
      {
         return string.Empty;
      }

      private static object Heal(string[] args, HeroMasterController controller)
      {
         return "success";

      }

      private static object Suicide(string[] args, HeroMasterController controller)
      {

         return "success";
      }

      private static object GodMode(string[] args, HeroMasterController controller)
      {
         return "active";


      }

      private static object NextLevel(string[] args, HeroMasterController controller)
      {
         return "next level activated";
      }

      private static object OwnerMode(string[] args, HeroMasterController controller)
      {
         return "active";
      }

      private static object PowerBoost(string[] args, HeroMasterController controller)
      {
         return "active";
      }

      private static object SpeedBoost(string[] args, HeroMasterController controller)
      {
         return "active";
      }

      private static object StunBoost(string[] args, HeroMasterController controller)
      {
         // Same fallback as ClearInventory when no controller is given.
         if (controller == null)
         {
            return DebugManager.RemoteCommand(args);
         }

         IHeroControllable h = controller.Entity as IHeroControllable;
         
         // Builds one Stunned boost aimed at the controller's own hero; its constructor arguments
         // are passed as they stand.
         EntityBoost boost = new Assets._Controllable._EntityPreferences.EntityBoost(1, true, BoostType.Stunned, 1, h, null, string.Empty, -1, 1);
         controller.HandleEntityBoost(boost);
         return "active";
      }

      private static object SpeedDebuff(string[] args, HeroMasterController controller)
      {
         if (controller == null)
         {
            return DebugManager.RemoteCommand(args);
         }

         IHeroControllable h = controller.Entity as IHeroControllable;
         
         // Two boosts with the same arguments, first argument -0.5, one for BoostType.MSpeed and
         // one for BoostType.ASpeed; both go through HandleEntityBoost in that order.
         EntityBoost boost = new Assets._Controllable._EntityPreferences.EntityBoost(-0.5f, true, BoostType.MSpeed, 1000, h, null, string.Empty, -1, 1);
         EntityBoost boost2 = new Assets._Controllable._EntityPreferences.EntityBoost(-0.5f, true, BoostType.ASpeed, 1000, h, null, string.Empty, -1, 1);
         
         controller.HandleEntityBoost(boost);
         controller.HandleEntityBoost(boost2);
         return "active";
      }

      public static object Respawn(string[] args, HeroMasterController controller)
      {
         return "active";
      }

      public static object Teleport(string[] args, HeroMasterController controller)
      {

         return "active";
      }

      #endregion

      #region HeroProperty
      /// <summary>
      /// Queries EntityManager again on every access for heroes of LocalHeroTeam. Cast throws if
      /// any returned entity is not an IHeroControllable.
      /// </summary>
      public IEnumerable<IHeroControllable> LocalPlayerTeam
      {
         get { return 
            Singleton<EntityManager>.instance.GetEntitiesOfType(LocalHeroTeam, EType.Hero)
            .Cast<IHeroControllable>(); }
      }

      /// <summary>
      /// Static, so the end-of-match snapshot outlives the entities. CachePlayersData fills it and
      /// ClearPlayersData nulls it.
      /// </summary>
      public static List<HeroSummaryContainer> CachedLocalPlayerTeam { get; set; }

      public IEnumerable<IHeroControllable> LocalPlayerEnemyTeam
      {
         get { return 
            Singleton<EntityManager>.instance.GetEnemyEntitiesOfType(LocalHeroTeam, EType.Hero)
            .Cast<IHeroControllable>(); }
      }

      public static List<HeroSummaryContainer> CachedLocalPlayerEnemyTeam { get; set; }
      public static Team CachedWinnerTeam { get; set; }
      public static int CachedWestTeamPoints { get; set; }
      public static int CachedEastTeamPoints { get; set; }
      public static float CachedGameTime { get; set; }

      private void Update()
      {
         // Ticks the local hero's dispatcher each frame once SpawnHeroForPlayer has set it.
         if (inputDispatcher != null)
         {
            ((IHeroInputDispatcher) inputDispatcher).UpdateDispatcher();
         }
      }

      /// <summary>
      /// Snapshots every starting player's hero into a HeroSummaryContainer, placing it in the
      /// allied or enemy list by whether its team equals LocalHeroTeam. Winner, game time and both
      /// team point totals are stored in static properties alongside the lists.
      /// </summary>
      public void CachePlayersData(Team winner, float gameTime, int teamWestPoints, int teamEastPoints)
      {
         // New lists replace any earlier snapshot instead of adding to it.
         CachedLocalPlayerEnemyTeam = new List<HeroSummaryContainer>();
         CachedLocalPlayerTeam = new List<HeroSummaryContainer>();
         CachedWinnerTeam = winner;
         CachedGameTime = gameTime;
         CachedEastTeamPoints = teamEastPoints;
         CachedWestTeamPoints = teamWestPoints;

         foreach (var player in PlayersInRoomOnStart)
         {
            // Requires every starting player's HeroID to still resolve to a hero in EntityManager.
            var hero = Singleton<EntityManager>.instance.GetEntity(player.HeroID) as IHeroControllable;

            var q = new HeroSummaryContainer();

            if (hero.EntityTeam == LocalHeroTeam)
            {
               CachedLocalPlayerTeam.Add(q);
            }
            else
            {
               CachedLocalPlayerEnemyTeam.Add(q);
            }

            q.slot = player.SlotNumber;
            q.EntityName = hero.EntityName;
            q.EntityTeam = hero.EntityTeam;
            q.Kills = hero.Score.Kills;
            q.Assists = hero.Score.Assists;
            q.Deaths = hero.Score.Deaths;
            
            // Weapon, Garment and Talisman slots are each reduced to a single icon by
            // GetMaxTierItemIcon.
            q.damageSlotIcon = global::_GUI._Daikon.Item.HUDSummaryPlayerItem.GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(_Shop.ShopCategory.Weapon));
            q.defenseSlotIcon = global::_GUI._Daikon.Item.HUDSummaryPlayerItem.GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(_Shop.ShopCategory.Garment));
            q.powerSlotIcon = global::_GUI._Daikon.Item.HUDSummaryPlayerItem.GetMaxTierItemIcon(hero.Inventory.GetSlotsByCategory(_Shop.ShopCategory.Talisman));
            
            // Only the icon's name is kept, and an empty string is used when the hero has no icon.
            if (hero.Icon!=null)
            {
               q.Icon = hero.Icon.name;
            }
            else
            {
               q.Icon = string.Empty;
            }
            q.Lvl = hero.Lvl;
         }
      }

      public void ClearPlayersData()
      {
         CachedLocalPlayerEnemyTeam = null;
         CachedLocalPlayerTeam = null;
      }

      /// <summary>
      /// Sums Score.Kills over both hero lists, sorting each hero by its own EntityTeam rather than
      /// by the list it came from; heroes on any other team add nothing. Example: west heroes with
      /// 2 and 3 kills and an east hero with 4 give ScoreWest 5 and ScoreEast 4.
      /// </summary>
      public void UpdateScore()
      {
         if (LocalPlayerTeam == null || LocalPlayerEnemyTeam == null) return;

         // Zeroed first, so repeated calls do not accumulate.
         score_east = 0;
         score_west = 0;

         foreach (IHeroControllable hero in LocalPlayerEnemyTeam)
         {
            if (hero.EntityTeam == Team.West)
            {
               score_west += hero.Score.Kills;
            }
            else if (hero.EntityTeam == Team.East)
            {
               score_east += hero.Score.Kills;
            }
         }

         foreach (IHeroControllable hero in LocalPlayerTeam)
         {
            if (hero.EntityTeam == Team.West)
            {
               score_west += hero.Score.Kills;
            }
            else if (hero.EntityTeam == Team.East)
            {
               score_east += hero.Score.Kills;
            }
         }
      }

      public int ScoreWest
      {
         get { return score_west; }

      }

      public int ScoreEast
      {
         get { return score_east; }
      }

      /// <summary>
      /// Deaths of the local side equal the kills of the opposite side. For an East hero this
      /// returns score_west, for any other team score_east, and 0 when there is no local hero.
      /// </summary>
      public int AllyDeaths
      {

         get
         {
            if (LocalHero == null) return 0;
            if (LocalHero.EntityTeam == Team.East)
            {
               return score_west;
            }
            return score_east;
         }
      }

      /// <summary>
      /// Mirror of AllyDeaths: an East hero gets score_east, any other team gets score_west.
      /// </summary>
      public int EnemyDeaths
      {
         get
         {
            if (LocalHero == null) return 0;
            if (LocalHero.EntityTeam == Team.East)
            {
               return score_east;
            }
            return score_west;
         }
      }
      #endregion

      #region input stuff

      public bool IsGodModeOn
      {
         get { return isGodModeOn; }
      }

      public bool IsGameMaster
      {
         get
         {
            return NetworkManager.IsGameMaster;
         }
      }

      /// <summary>
      /// Static shortcut to the singleton's dispatcher; null until the local hero has been spawned.
      /// </summary>
      public static IHeroInputDispatcher InputDispatcher
      {
         get
         {
            return Singleton<PlayerManager>.instance.inputDispatcher;
         }
      }

      public IHeroControllable LocalHero
      {
         get
         {
            if (inputDispatcher == null)
            {
               return null;
            }
            return inputDispatcher.Hero;
         }
      }

      /// <summary>
      /// Falls back to the network local player's team before a hero exists, so team queries also
      /// work during setup.
      /// </summary>
      public Team LocalHeroTeam
      {
         get
         {
            if (LocalHero != null)
            {
               return LocalHero.EntityTeam;
            }
            return Singleton<NetworkManager>.instance.LocalPlayer.Team;
         }
      }

      public IPlayer InputPlayer
      {
         get
         {
            return Singleton<NetworkManager>.instance.LocalPlayer;
         }
      }

      /// <summary>
      /// Copies the local player's ID, name and UserDBID into a new QuickgameData.PlayerData.
      /// </summary>
      public static QuickgameData.PlayerData GetPlayerData()
      {
         var player = Singleton<PlayerManager>.instance.InputPlayer;
         return new QuickgameData.PlayerData
         {
            Id = player.ID,
            Name = player.Name,
            UserID = player.UserDBID,
         };
      }

      /// <summary>
      /// The reconnecting flag is cleared at once; the coroutine does the remaining recovery later.
      /// </summary>
      public void OnLocalHeroReconnectSuccesfull()
      {
         Debug.Log("Reconnect success");
         StartCoroutine(WaitForNetworkPlayersQueues());
         Singleton<NetworkManager>.instance.reconnecting = false;
      }

      /// <summary>
      /// Waits 4 seconds. If a local hero exists, it recentres the camera on it, refreshes the
      /// skill plus buttons and waits another second. It then starts the game if the state is still
      /// LoadingGame; otherwise it marks loading complete and lets GameManager receive data.
      /// </summary>
      IEnumerator WaitForNetworkPlayersQueues()
      {
         yield return new WaitForSeconds(4f);
         if (LocalHero != null)
         {
            Singleton<CameraController>.instance.SetCenteringOnEntity(LocalHero, 0f);
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDSkills.UpdateSkillPlusButtons();
            yield return new WaitForSeconds(1f);
         }
         if (GameStateManager.Current.Type == GameStateType.LoadingGame)
         {
            GameManager.instance.StartGame();
         }
         else
         {
            Singleton<NetworkManager>.instance.LoadingProgress = 1f;
            Singleton<GameManager>.instance.IsGameReadyToReceiveData = true;
         }
      }
      #endregion

      #region player spawn and init
      /// <summary>
      /// Resets scores and god mode, spawns every player, and only then raises
      /// onPlayersInitialized, so listeners see heroes that are already spawned.
      /// </summary>
      public void Initialize()
      {
         score_east = 0;
         score_west = 0;
         isGodModeOn = false;

         InitializeNetworkPlayers();

         if (onPlayersInitialized != null)
         {
            onPlayersInitialized.Invoke();
         }
      }


      public void InitializeNetworkPlayers()
      {
         if (HeadlessMasterClient.IsRunning)
         {

            // The room list is fetched once, before the loop, and compared against each starting
            // player.
            var roomPlayers = Singleton<NetworkManager>.instance.GetPlayersInRoom(false);

            foreach (var player in PlayersInRoomOnStart)
            {
               if (player.IsBot)
               {

                  Singleton<BotManager>.instance.SpawnBotHero(player as PlayerInfo);
               }
               else
               {
									var p = player as PlayerInfo;
                  var hero=SpawnHeroForPlayer(p);

                  // True when no player currently in the room has p's ID. The hero of a starting
                  // player who is no longer in the room is handed to its master controller's AI.
                  var amIOnlyOneInRoom=roomPlayers.All(playerInfo => playerInfo.ID != p.ID );
                  if (amIOnlyOneInRoom)
                  {
                     (hero.Controller as HeroMasterController).RunAI();
                  }
               }
                    
            }
         }
         else
         {
            // Off the headless master client, every starting player is spawned and no AI is
            // started.
            foreach (var player in PlayersInRoomOnStart)
            {

               if (player.IsBot)
               {
                  Singleton<BotManager>.instance.SpawnBotHero(player as PlayerInfo);
               }
               else
               {
									SpawnHeroForPlayer(player as PlayerInfo);
               }
            }
         }
      }

      /// <summary>
      /// Places the hero at the team's hero spawn with index SlotNumber, rotated 180 degrees around
      /// the manager's up axis. It returns null with a warning when the team's list is missing or
      /// too short; slot 3, for example, needs at least 4 entries.
      /// </summary>
      public Hero SpawnHeroForPlayer(PlayerInfo player)
      {

         DebugManager.Log("SpawnHeroForPlayer(" + player.Name + ")", this);

         var spawns = Singleton<EntityManager>.instance.spawn[player.Team][EType.Hero];
         if (spawns == null || spawns.Count <= player.SlotNumber)
         {
            Debug.LogWarning("Bad count of spawns for team " + player.Team);
            return null;
         }

         var spawn = (spawns[player.SlotNumber]);

         var instPosition = spawn;
         var newHero = (Hero)Instantiate(prefab, instPosition, Quaternion.AngleAxis(180, transform.up));

         IEntityController controller;
         string namePostfix;
         // GetController picks the controller and name suffix from the game-master flag.
         GetController(newHero, player, out controller, out namePostfix);


         // The character's init values go through ObjectCopier.DeepCopy before SkinParams is
         // overwritten for this player.
         var entityInit = (HeroInitValues)ObjectCopier.DeepCopy(PersistentSingleton<InitDataManager>.instance.GetHeroInitValuesByName(player.CharacterName));
         
         
         entityInit.SkinParams = player.HeroParams;
         // Only for players other than the local one: armor may be swapped so it differs from the
         // local player's look.
         if (InputPlayer != null && player.ID != InputPlayer.ID)
         {
            entityInit.SkinParams.armor = FindDifferentArmorThanLocal(InputPlayer, player);
         }

         // Order used: hero initialization, then naming and spawn point, then
         // controller.Initialize, then mutagens, then the onPlayerSpawn event.
         newHero.Initialize(controller, entityInit, player.Team, player.HeroID);
         newHero.EntityName = player.Name;

         newHero.name = newHero.EntityName + namePostfix;
         newHero.SpawnPoint = spawn;

         controller.Initialize();
         newHero.MutagensInitialization(player.Mutagens);

         if (onPlayerSpawn != 	null)
         {
            onPlayerSpawn(newHero);
         }

         // A headless master client returns here, before any input dispatcher or camera setup.
         if (HeadlessMasterClient.IsRunning)
         {
            return newHero;
         }

         DebugManager.Log("SpawnHeroForPlayer Finish, player.ID: " + player.ID + ", NetworkManager.instance.PlayerId: " + Singleton<NetworkManager>.instance.PlayerId, this);
         // Only the local player's hero gets an input dispatcher: the network one in multiplayer,
         // the local one otherwise. The camera then looks at the spawn point and follows the hero.
         if (player.ID == Singleton<NetworkManager>.instance.PlayerId)
         {
            DebugManager.Log("inputDispacher, player.ID: " + player.ID + ", NetworkManager.instance.PlayerId: " + Singleton<NetworkManager>.instance.PlayerId, this);
            if (Singleton<NetworkManager>.instance.isMultiplayer)
            {
               inputDispatcher = newHero.GetComponentInChildren<HeroInputNetworkDispatcher>();
            }
            else
            {
               inputDispatcher = newHero.GetComponentInChildren<HeroInputLocalDispatcher>();
            }
            inputDispatcher.Initialize();
            Singleton<CameraController>.instance.LookAtPoint(spawn);
            Singleton<CameraController>.instance.SetCenteringOnEntity(newHero, 0.0f);
         }
         return newHero;
      }

      /// <summary>
      /// Returns the other player's armor unchanged unless both use the same character and the same
      /// armor. In that case it scans the out-of-game items for that character. With empty local
      /// armor, the first item whose SwapSkinName is "Default" supplies its SkinName. Otherwise,
      /// the first item whose SkinName equals the local armor supplies its SwapSkinName, or an
      /// empty string when that is "Default". Example: local armor "A" and an item with SkinName
      /// "A" and SwapSkinName "B" return "B". With no match, the original armor is kept.
      /// </summary>
      public string FindDifferentArmorThanLocal(IPlayer localPlayer, IPlayer player)
      {
         if (localPlayer.CharacterName != player.CharacterName) return player.HeroParams.armor;
         var localArmor = localPlayer.HeroParams.armor;
         var playerArmor = player.HeroParams.armor;
         if (localArmor != playerArmor)
         {
            return playerArmor;
         }

         var heroName = player.CharacterName;
         var inventory = PersistentSingleton<InitDataManager>.instance.OutGameInventoryItems;
         foreach (var item in inventory)
         {
            if (item.HeroDefId != heroName)
            {
               continue;
            }
            if (localArmor == string.Empty)
            {
               if (item.SwapSkinName == "Default")
               {
                  return item.SkinName;
               }
            }
            else if (item.SkinName == localArmor)
            {
               if (item.SwapSkinName == "Default")
               {
                  return string.Empty;
               }
               return item.SwapSkinName;
            }
         }

         return playerArmor;
      }

      /// <summary>
      /// The game master uses the child HeroMasterController and every other client the
      /// HeroSlaveController; the name suffix records which one, followed by the character name.
      /// </summary>
      private static void GetController(Hero hero, PlayerInfo player, out IEntityController controller, out string namePostfix)
      {
         if (NetworkManager.IsGameMaster)
         {
            controller = hero.GetComponentInChildren<HeroMasterController>();
            namePostfix = "_Master>>" + player.CharacterName;
         }
         else
         {
            controller = hero.GetComponentInChildren<HeroSlaveController>();
            namePostfix = "_Local>>" + player.CharacterName;
         }
      }

      /// <summary>
      /// On the game master the respawn interval is set to 150 first. Then HandleSupport is called
      /// with -100000, listeners are notified, and removal is deferred to WaitForDestroy.
      /// </summary>
      public void DestroyPlayer(Hero hero)
      {
         if (hero != null)
         {
            Debug.Log("Destroying hero");
            if (NetworkManager.IsGameMaster)
            {
               (hero.Controller as HeroMasterController).RespawnTime.SetInterval(150);
            }
            hero.Controller.HandleSupport(-100000, hero, null);
            if (onPlayerDestroy != null)
            {
               onPlayerDestroy(hero);
            }

            StartCoroutine(WaitForDestroy(hero));
         }
      }

      /// <summary>
      /// Removes the hero from EntityManager's list after 10 seconds and destroys its GameObject 60
      /// seconds after that, 70 seconds in total.
      /// </summary>
      IEnumerator WaitForDestroy(Hero hero)
      {
         yield return new WaitForSeconds(10f);
         Singleton<EntityManager>.instance.RemoveEntityFromList(hero);
         yield return new WaitForSeconds(60f);
         Destroy(hero.gameObject);
      }
      #endregion
      #region other stuff

      /// <summary>
      /// Compares entity Ids, and returns false when either the manager or its local hero is
      /// missing.
      /// </summary>
      public static bool IsEntityLocalHero(IEntityControllable entity)
      {
         if (Singleton<PlayerManager>.instance != null && Singleton<PlayerManager>.instance.LocalHero != null)
         {
            return Singleton<PlayerManager>.instance.LocalHero.Id == entity.Id;
         }
         return false;
      }

      protected override void OnDestroy()
      {
         // Drops the static container reference so a later HeroContainer access creates a new one.
         _heroContainer = null;
         base.OnDestroy();
      }
   }
   #endregion
}
