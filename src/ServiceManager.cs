using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Galmetec.ServerEngine.Client;
using Galmetec.ServerEngine.Client.Communication;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Service;
using Galmetec.ServerEngine.Client.Threading;
using UnityEngine;
using _GUI._Daikon.Popup;

/// <summary>
/// The game's access to the Galmetec backend: logins, the player's account (User) and profile
/// (OutGameUserProfile), shop, inventory and match calls. Every call runs as an AsyncTask on the
/// ServiceCallbackManager this object owns, and its callback comes back on the main thread.
/// At start it checks that the backend answers; when it does not (or the updater already found
/// the game offline), ServiceCrash is set and the profile saved on the device is used instead.
/// </summary>
public class ServiceManager : PersistentSingleton<ServiceManager>
{
    public static User User;

    public static UserProfile OutGameUserProfile;

    /// <summary>True while the backend can't be used: requests are then answered at once with null.</summary>
    public static bool ServiceCrash;

    /// <summary>The match this player last took part in, for its rewards; -1 when none.</summary>
    public static long lastFinishedMatchID = -1;

    /// <summary>True once the start-up check of the backend has ended, whatever its outcome.</summary>
    public static bool _serviceChecked;

    public static bool IsInited
    {
        get { return instance != null && _serviceChecked; }
    }

    /// <summary>True when backend calls for the logged-in player can be made.</summary>
    public static bool ServiceManagerCheck()
    {
        return instance != null && !ServiceCrash && PlayerAccount.IsLoggedIn && User != null;
    }

    /// <summary>The outcome of each login call.</summary>
    public event Action<ResultCodes> LoginCallback;

    /// <summary>The profile, after each download of it.</summary>
    public event Action<UserProfile> onUserProfileRecieve;

    /// <summary>Raised when the player answers the lost-session popup, before logging in again.</summary>
    public event Action AfterSessionErrorOnReconnectClick;

    UserService userService;
    UserProfileService userProfileService;
    InventoryService inventoryService;
    CharacterRotationService characterRotationService;
    ShopService shopService;
    MatchService matchService;
    ServiceCallbackManager serviceCallbackManager;
    bool sessionErrorShown;

    public UserService UserService
    {
        get { return userService; }
    }

    public UserProfileService UserProfileService
    {
        get { return userProfileService; }
    }

    public ServiceCallbackManager ServiceCallbackManager
    {
        get { return serviceCallbackManager; }
    }

    /// <summary>
    /// The service that stores the editor's init data on the backend. This client has none, so
    /// it is always null and UpdateInitDataToDB sends nothing.
    /// </summary>
    public object JsonArchiveService
    {
        get { return null; }
    }

    protected override void Awake()
    {
        base.Awake();
        if (instance != this)
            return;

        userService = new UserService();
        userProfileService = new UserProfileService();
        inventoryService = new InventoryService();
        characterRotationService = new CharacterRotationService();
        shopService = new ShopService();
        matchService = new MatchService();

        serviceCallbackManager = GetComponent<ServiceCallbackManager>();
        if (serviceCallbackManager == null)
            serviceCallbackManager = gameObject.AddComponent<ServiceCallbackManager>();

        SessionHelper.OnSessionErrorAction += OnSessionError;
    }

    void Start()
    {
        CheckService();
    }

    protected override void OnDestroy()
    {
        if (instance == this)
            SessionHelper.OnSessionErrorAction -= OnSessionError;
        base.OnDestroy();
    }

    /// <summary>Queues a call; the callback gets its result (null on failure) on the main thread.</summary>
    public void Optimal(Func<object> taskMethod, Action<object, AsyncTask> callback)
    {
        AsyncTask task = new AsyncTask();
        task.TaskMethod = taskMethod;
        task.Callback = callback ?? IgnoreResult;
        ServiceCallbackManager.AddTask(task);
    }

    static void IgnoreResult(object obj, AsyncTask task)
    {
    }

    #region Service check
    void CheckService()
    {
        if (ServiceCrash)
        {
            OnServiceChecked(null, null);
            return;
        }
        UserService service = userService;
        Optimal(delegate() { return service.Ping(); }, OnServiceChecked);
    }

    void OnServiceChecked(object obj, AsyncTask task)
    {
        bool answered = obj is bool && (bool)obj;
        if (!answered && !ServiceCrash)
        {
            Debug.LogWarning("Game service is not answering: going offline");
            NetworkManager.isOfflineMode = ServiceCrash = true;
        }
        if (ServiceCrash)
            InitUserProfile();
        _serviceChecked = true;
    }
    #endregion

    #region Login
    public void LoginByDeviceUUID(string deviceId)
    {
        UserService service = userService;
        Login(delegate() { return service.LoginByDeviceUUID(deviceId); });
    }

    public void LoginByGameCenterID(string gameCenterId)
    {
        UserService service = userService;
        Login(delegate() { return service.LoginByGameCenterID(gameCenterId); });
    }

    public void LoginByGameServicesID(string googlePlayId)
    {
        UserService service = userService;
        Login(delegate() { return service.LoginByGooglePlayID(googlePlayId); });
    }

    /// <summary>The answer is the User, or the ResultCodes of the failed login.</summary>
    void Login(Func<User> login)
    {
        UserService service = userService;
        Optimal(delegate()
        {
            User user = login();
            if (user != null)
                return user;
            return service.LastLoginResult;
        }, OnLoginRecieve);
    }

    void OnLoginRecieve(object obj, AsyncTask task)
    {
        User user = obj as User;
        if (user != null)
        {
            Debug.Log("Logged in as user " + user.UserId);
            User = user;
            GetUserProfile(user.UserId);
            RaiseLoginCallback(ResultCodes.LoginSuccess);
            return;
        }

        ResultCodes result = obj is ResultCodes ? (ResultCodes)obj : ResultCodes.ConnectionError;
        Debug.LogWarning("Login failed: " + result);
        RaiseLoginCallback(result);

        // ConnectingDBState waits on its popup for a success or a wrong login; a connection
        // error gets its retry (or offline) choice here.
        if (result == ResultCodes.ConnectionError && ConnectingDBState.instance != null
            && GameStateManager.Current != null && GameStateManager.Current.Type == GameStateType.ConnectingDB)
        {
            ConnectingDBState.instance.ConnectionFailed();
        }
    }

    void RaiseLoginCallback(ResultCodes result)
    {
        if (LoginCallback != null)
            LoginCallback(result);
    }

    /// <summary>Gives the bot the backend account of its name (made on first use).</summary>
    public void LoginBot(PlayerInfo bot)
    {
        if (bot == null)
            return;
        UserService service = userService;
        string name = bot.Name;
        Optimal(delegate() { return service.GetBotUser(name); }, delegate(object obj, AsyncTask task)
        {
            User botUser = obj as User;
            if (botUser == null)
            {
                Debug.LogWarning("No backend account for bot " + name);
                return;
            }
            bot.UserDBID = botUser.UserId;
        });
    }
    #endregion

    #region Session
    public void CheckSession()
    {
        CheckSession(null);
    }

    /// <summary>
    /// Asks whether the login session still lives; the answer is a bool (null when the backend
    /// could not be asked). A dead session brings up the lost-session popup.
    /// </summary>
    public void CheckSession(Action<object, AsyncTask> callback)
    {
        if (ServiceCrash || !PlayerAccount.IsLoggedIn)
        {
            if (callback != null)
                callback(null, new AsyncTask());
            return;
        }
        UserService service = userService;
        Optimal(delegate() { return service.CheckSession(); }, callback);
    }

    void OnSessionError()
    {
        if (sessionErrorShown || !PlayerAccount.IsLoggedIn)
            return;
        sessionErrorShown = true;
        Debug.LogWarning("Game service session expired");
        UIPopup.instance.ShowCustom(UIDialog.DialogType.RECONNECT, new UIDialog.OnButtonClick[] { OnSessionErrorReconnectClick },
            LanguageManager.GetLocalizedString(LocalizationKey.POPUP_SESSION_EXPIRED), true);
    }

    /// <summary>Logs in again through ConnectingDB, as a recovery.</summary>
    void OnSessionErrorReconnectClick()
    {
        sessionErrorShown = false;
        if (AfterSessionErrorOnReconnectClick != null)
            AfterSessionErrorOnReconnectClick();
        PlayerAccount.Logout();
        PlayerAccount.IsRecovering = true;
        GameStateManager.GoToState(GameStateType.ConnectingDB, true);
    }
    #endregion

    #region Profile
    /// <summary>
    /// Downloads the profile into OutGameUserProfile (the same player's profile is updated in
    /// place, keeping its inventory) and raises onUserProfileRecieve.
    /// </summary>
    public void GetUserProfile(int userId)
    {
        UserProfileService service = userProfileService;
        Optimal(delegate() { return service.GetUserProfile(userId); }, OnUserProfileRecieve);
    }

    void OnUserProfileRecieve(object obj, AsyncTask task)
    {
        UserProfile profile = obj as UserProfile;
        if (profile == null)
        {
            Debug.LogWarning("Couldn't download the user profile");
            return;
        }
        if (OutGameUserProfile != null && OutGameUserProfile.UserId == profile.UserId)
            OutGameUserProfile.CopyFrom(profile);
        else
            OutGameUserProfile = profile;
        RaiseUserProfileRecieve();
    }

    void RaiseUserProfileRecieve()
    {
        if (onUserProfileRecieve != null)
            onUserProfileRecieve(OutGameUserProfile);
    }

    /// <summary>
    /// Offline start: makes the local User (the saved player name, or a random one) and the
    /// profile, inventory and hero rotation saved on the device, where they are not there yet.
    /// </summary>
    public void InitUserProfile()
    {
        if (OutGameUserProfile == null)
            OutGameUserProfile = LoadOutGameDataFromLocalFile();
        if (User == null)
        {
            User = new User();
            User.UserId = OutGameUserProfile.UserId;
            User.Username = String.IsNullOrEmpty(PlayerAccount.PlayerName) ? Assets._Others.Names.botNames.RandomName : PlayerAccount.PlayerName;
        }
        if (String.IsNullOrEmpty(OutGameUserProfile.Username))
            OutGameUserProfile.Username = User.Username;
        if (CharacterRotationService.CurrentRotation == null)
            CharacterRotationService.CurrentRotation = ProfileArchive.RotationFromJson(PlayerPrefs.GetString(PrefsKeys.CharacterRotation, string.Empty))
                ?? new HeroRotation();
        RaiseUserProfileRecieve();
    }

    /// <summary>Keeps the profile, inventory and hero rotation on the device for offline play.</summary>
    public void SaveOutGameDataToLocalFile()
    {
        if (OutGameUserProfile == null)
            return;
        PlayerPrefs.SetString(PrefsKeys.UserProfile, ProfileArchive.ProfileToJson(OutGameUserProfile));
        if (OutGameUserProfile.Inventory != null)
            PlayerPrefs.SetString(PrefsKeys.Inventory, ProfileArchive.InventoryToJson(OutGameUserProfile.Inventory));
        if (CharacterRotationService.CurrentRotation != null)
            PlayerPrefs.SetString(PrefsKeys.CharacterRotation, ProfileArchive.RotationToJson(CharacterRotationService.CurrentRotation));
        PlayerPrefs.Save();
    }

    /// <summary>The saved profile with its inventory; a new empty profile when none is readable.</summary>
    static UserProfile LoadOutGameDataFromLocalFile()
    {
        UserProfile profile = null;
        try
        {
            profile = ProfileArchive.ProfileFromJson(PlayerPrefs.GetString(PrefsKeys.UserProfile, string.Empty));
            if (profile != null)
                ProfileArchive.LoadInventory(profile.Inventory, PlayerPrefs.GetString(PrefsKeys.Inventory, string.Empty));
        }
        catch (Exception e)
        {
            Debug.LogError("Saved profile is unreadable: " + e.Message);
            profile = null;
        }
        if (profile == null)
        {
            Debug.LogWarning("No saved profile: starting with an empty one");
            profile = new UserProfile();
        }
        return profile;
    }

    /// <summary>Downloads the heroes free this week (CharacterRotationService.CurrentRotation) and saves them.</summary>
    public void GetCharacterRotation()
    {
        CharacterRotationService service = characterRotationService;
        Optimal(delegate() { return service.GetCurrentRotation(); }, delegate(object obj, AsyncTask task)
        {
            if (obj == null)
            {
                Debug.LogWarning("Couldn't download the hero rotation");
                return;
            }
            SaveOutGameDataToLocalFile();
        });
    }

    /// <summary>
    /// Level-up delegate of the local hero: a level above the one the profile holds for this
    /// hero is stored on the backend.
    /// </summary>
    public void UpdateHeroDataOnLevelUp(IEntityControllable entity)
    {
        if (entity == null || OutGameUserProfile == null || OutGameUserProfile.Characters == null || !ServiceManagerCheck())
            return;
        HeroUserData hero = OutGameUserProfile.Characters.Find(h => h.DefId == entity.EntityName);
        if (hero == null || entity.Lvl <= hero.Level)
            return;
        hero.Level = entity.Lvl;
        UserProfileService service = userProfileService;
        Optimal(delegate() { return service.UpdateHeroData(hero); }, delegate(object obj, AsyncTask task)
        {
            HeroUserData saved = obj as HeroUserData;
            if (saved == null)
            {
                Debug.LogWarning("Couldn't store the level of " + hero.DefId);
                return;
            }
            hero.Level = saved.Level;
            hero.Exp = saved.Exp;
        });
    }

    /// <summary>Development only (debug console): adds to every reagent kind. The answer is a bool.</summary>
    public void Test_AddReagents(int quantity, Action<object, AsyncTask> callback)
    {
        UserProfileService service = userProfileService;
        Optimal(delegate() { return service.AddReagents(quantity) != null; }, callback);
    }

    /// <summary>Editor tool: stores the init data on the backend through JsonArchiveService.</summary>
    public void UpdateInitDataToDB(string initData, Action<object, AsyncTask> callback)
    {
        Debug.LogError("No json archive service: init data not stored");
    }
    #endregion

    #region Shop
    /// <summary>The answer is a List&lt;ItemPriceDTO&gt;.</summary>
    public void GetPrices(Action<object, AsyncTask> callback)
    {
        ShopService service = shopService;
        Optimal(delegate() { return service.GetPrices(); }, callback);
    }

    /// <summary>The answer is the product id (string) of the next inventory page.</summary>
    public void GetNextPageProductId(Store store, Action<object, AsyncTask> callback)
    {
        ShopService service = shopService;
        Optimal(delegate() { return service.GetNextPageProductId(store); }, callback);
    }

    /// <summary>The answer is a StartPurchaseMessage as a boxed int.</summary>
    public void IsPurchasePossible(string gameId, ProductType productType, Store store, Action<object, AsyncTask> callback)
    {
        ShopService service = shopService;
        Optimal(delegate() { return service.IsPurchasePossible(gameId, productType, store); }, callback);
    }

    /// <summary>The answer is the ShopProduct with the purchase's status.</summary>
    public void FinishPurchase(string receipt, string productId, Store store, Action<object, AsyncTask> callback)
    {
        ShopService service = shopService;
        Optimal(delegate() { return service.FinishPurchase(receipt, productId, store); }, callback);
    }

    /// <summary>Buys with reagents; the answer is a bool (true when bought).</summary>
    public void GetForReagents(string gameId, ProductType productType, Action<object, AsyncTask> callback)
    {
        ShopService service = shopService;
        Optimal(delegate() { return service.BuyForReagents(gameId, productType); }, callback);
    }

    /// <summary>The answer is a RedeemCodeStatus as a boxed int.</summary>
    public void ReedemCode(string code, Action<object, AsyncTask> callback)
    {
        ShopService service = shopService;
        Optimal(delegate() { return service.RedeemCode(code); }, callback);
    }
    #endregion

    #region Inventory
    /// <summary>Destroys the item; the answer is the List&lt;Reagent&gt; it gave.</summary>
    public void SalvageItem(Action<object, AsyncTask> callback, int itemId)
    {
        InventoryService service = inventoryService;
        Optimal(delegate() { return service.SalvageItem(itemId); }, callback);
    }

    /// <summary>The answer is the List&lt;Item&gt; in the overflow.</summary>
    public void GetOverflowItemsForCurrentUser(Action<object, AsyncTask> callback)
    {
        InventoryService service = inventoryService;
        Optimal(delegate() { return service.GetOverflowItems(); }, callback);
    }
    #endregion

    #region Match
    /// <summary>
    /// The game master records the match's start (the headless master, which has no player
    /// session, through the headless match service, with the players' accounts). Its id becomes
    /// lastFinishedMatchID (-1 until the answer, and after a failure) and, in a multiplayer room,
    /// the room's MatchID property.
    /// </summary>
    public void StartMatch()
    {
        lastFinishedMatchID = -1;
        Match match = new Match();
        NetworkManager network = Singleton<NetworkManager>.instance;
        if (network.isMultiplayer && network.CurrentRoom != null)
        {
            match.RoomName = network.CurrentRoom.idName;
            match.MapName = network.CurrentRoom.mapAsset;
            match.GameMode = network.CurrentRoom.mode.ToString();
        }
        else
        {
            match.MapName = PersistentSingleton<GUIManager>.instance.SelectedMap;
        }
        if (HeadlessMasterClient.IsRunning)
        {
            match.UserIds.AddRange(PlayerManager.instance.PlayersInRoomOnStart.Where(player => !player.IsBot).Select(player => player.UserDBID));
            Assets._Manager.Service.HeadlessServiceManager headless = new Assets._Manager.Service.HeadlessServiceManager(new HeadlessMatchService());
            Optimal(delegate() { return headless.ServiceMatchStart(match); }, OnMatchStarted);
            return;
        }
        MatchService service = matchService;
        Optimal(delegate() { return service.StartMatch(match); }, OnMatchStarted);
    }

    void OnMatchStarted(object obj, AsyncTask task)
    {
        Match match = obj as Match;
        if (match == null)
        {
            Debug.LogWarning("Couldn't record the match start");
            return;
        }
        lastFinishedMatchID = match.Id;
        NetworkManager network = Singleton<NetworkManager>.instance;
        if (network != null && network.isMultiplayer)
            network.SetRoomProperty((long)match.Id, Assets._Network.Codes.RoomProperty.MatchID);
    }

    /// <summary>The answer is the player's last Match.</summary>
    public void GetLastUserMatch(Action<object, AsyncTask> callback)
    {
        MatchService service = matchService;
        Optimal(delegate() { return service.GetLastUserMatch(); }, callback);
    }

    /// <summary>
    /// The answer is the player's Reward for the match. After a reward the profile is downloaded
    /// again (it holds the match's experience and totals).
    /// </summary>
    public void GetAfterMatchRewards(long matchId, Action<object, AsyncTask> callback)
    {
        MatchService service = matchService;
        Optimal(delegate() { return service.GetAfterMatchRewards((int)matchId); }, delegate(object obj, AsyncTask task)
        {
            if (callback != null)
                callback(obj, task);
            if (obj != null && User != null)
                GetUserProfile(User.UserId);
        });
    }
    #endregion
}
