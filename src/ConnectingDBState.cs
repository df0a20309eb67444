/*
 * Drives the connecting-to-database game state: once the service check finishes, it decides
 * between offline fallback, social login, device-UUID lookup, account recovery or a username
 * check. Server work is queued as AsyncTask objects on ServiceManager's callback manager, and each
 * result arrives in a private callback that picks the next step: create user, then profile, then
 * log in. Login results come back through ServiceManager.LoginCallback, which is subscribed in
 * RegisterGUIEvents. After login, coroutines poll ServiceManager's static fields until profile,
 * inventory, character rotation and purchases are ready, using one shared timer. Failures show a
 * retry popup, and where allowed the popup also offers offline mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Galmetec;
using UnityEngine;
using Galmetec.ServerEngine.Client;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Service;
using Galmetec.ServerEngine.Client.Threading;
using Assets._Others.Names;
using _GUI._Daikon;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Popup;
using Assets._Others.Tools;

public class ConnectingDBState : GameState
{
    /// <summary>
    /// Fetched in EnterLogic and read by PostEnterGUI and UserNameExistsCallback, so EnterLogic
    /// must run before the GUI flow starts; the as-cast leaves it null if the Login state item
    /// holds another type.
    /// </summary>
    private LoginState loginState;
    /// <summary>
    /// Seconds allowed per download step, compared against Time.time offsets from startedTaskTime.
    /// </summary>
    private const float maxTaskTime = 30;
    /// <summary>
    /// Start time of the current step; StartTask overwrites it, so the steps share it and only the
    /// latest step is timed.
    /// </summary>
    private float startedTaskTime;

    //Singleton
    public static ConnectingDBState instance;

    //States
    protected override void Awake(){
        base.Awake();
        // A static handle set on every Awake, so the last ConnectingDBState to wake is the one
        // other code reaches.
        instance = this;
    }

    public override void EnterLogic(){
        base.EnterLogic();
        loginState = PersistentSingleton<GameStates>.instance.GetGameStateItem(GameStateType.Login).State as LoginState;
    }

    public override void ExitLogic(){ 
        base.ExitLogic();
    }

    public override void EnterGUI(){ 
        base.EnterGUI();

        //GUI
        UILogin menu = UIMenuManager.GoToMenu(UIMenuType.Login) as UILogin;
        // The Login menu becomes the current menu but stays hidden, so only the connecting popup
        // is visible while the checks run.
        menu.Hide();
        StartCoroutine(PostEnterGUI());
    }

    public override void ExitGUI(){ 
        base.ExitGUI();
        StopCoroutine(PostEnterGUI());
    }

    /// <summary>
    /// Waits each frame until ServiceManager reports the service check is done, then takes exactly
    /// one branch: crash fallback, first login, recovery, or an already logged-in account.
    /// </summary>
    private IEnumerator PostEnterGUI(){

        //GUI
        UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);

        while (!ServiceManager._serviceChecked) yield return null;

        UIPopup.instance.Hide();

        // With the service down, a local User is built from the stored player name, or a random
        // bot name if that is null or empty, and every database step is skipped.
        if (ServiceManager.ServiceCrash) {
			ServiceManager.User = new User();
			ServiceManager.User.Username = String.IsNullOrEmpty(PlayerAccount.PlayerName) ? botNames.RandomName : PlayerAccount.PlayerName;
            GoToNextState();
            yield break;
        }

        Debug.Log("UUID: " + PlayerAccount.PlayerUUID + " PlayerName: " + PlayerAccount.PlayerName + "\nAccountLoginState: " + PlayerAccount.IsLoggedIn);

        //Checking for social login
        if (PlayerAccount.IsLoggedIn == false && !PlayerAccount.IsRecovering) {
            // Social login is attempted only on a device build; in the Windows or OSX editor, or
            // when social is off, the device UUID is checked in the database instead.
            if (PlayerAccount.UseSocial && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
                PersistentSingleton<SocialManager>.instance.Login();
            else
                CheckIfUserUUIDExists();
        }else if(PlayerAccount.IsLoggedIn == false && PlayerAccount.IsRecovering == true){
            // Recovery logs in with the social ID if a social session is active, otherwise with
            // the device UUID.
            if(PersistentSingleton<SocialManager>.instance.IsLoggedIn)
                LoginBySocialID();
            else
                LoginByDeviceUUID();
        }else{
            //Checking if user name exists in Galmetec DB
            if(loginState.PlayerNameWasEntered)
                CheckIfUserNameExists();
            else
                OnLoginSuccess();
        }
    }

    //Checking if user with UUID exists
    public void CheckIfUserUUIDExists(){
        // Public entry point that starts the private coroutine with the stored device UUID.
        StartCoroutine(CheckIfUserUUIDExists(PlayerAccount.PlayerUUID));
    }

    public void CheckIfUserNameExists(){
        StartCoroutine(CheckIfUserNameExists(PlayerAccount.PlayerName));
    }

    public void LoginByDeviceUUID(){
        // The popup stays up until OnLoginResult or a later step replaces or hides it; the login
        // result arrives through LoginCallback.
        UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);
        PersistentSingleton<ServiceManager>.instance.LoginByDeviceUUID(PlayerAccount.PlayerUUID);
    }

    public void LoginBySocialID(){
        // If the platform is neither GameCenter nor Google Play Game Services, nothing is sent and
        // no popup is shown.
        if(PersistentSingleton<SocialManager>.instance.CurrentPlatform == SocialPlatform.GameCenter){
            LoginByGameCenterID();
        }else if(PersistentSingleton<SocialManager>.instance.CurrentPlatform == SocialPlatform.GooglePlayGameServices){
            LoginByGameServicesID();
        }
    }

    public void LoginByGameCenterID(){
        UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);
        PersistentSingleton<ServiceManager>.instance.LoginByGameCenterID(PersistentSingleton<SocialManager>.instance.UserID);
    }

    public void LoginByGameServicesID(){
        UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);
        PersistentSingleton<ServiceManager>.instance.LoginByGameServicesID(PersistentSingleton<SocialManager>.instance.UserID);
    } 

    //ServiceManager Callback
    public void OnLoginResult(ResultCodes result){
        // Only LoginSuccess and WrongLogin are handled; any other result code leaves the state
        // waiting with whatever popup is showing.
        switch (result)
        {
            case ResultCodes.LoginSuccess:
                OnLoginSuccess();
                break;
            case ResultCodes.WrongLogin:
                // On a wrong login, retry sends the player back to the Login state instead of
                // retrying here.
                ConnectionFailed(OnLoginWrongOK);
                break;
        }
    }

    public void OnLoginSuccess(){
        Debug.Log("Login success");
        PlayerAccount.Login();
        // With an active social session, the social ID is stored first; if it conflicts with
        // another account, the method stops before any data download.
        if (PersistentSingleton<SocialManager>.instance.IsLoggedIn && ServiceManager.User != null) {
            PersistentSingleton<SocialManager>.instance.SetUserSocialID(PersistentSingleton<SocialManager>.instance.UserID);
            if (PersistentSingleton<SocialManager>.instance.IsSocialIDConflicting(PersistentSingleton<SocialManager>.instance.UserID))
                return;
        } 
        StartCoroutine(RetrievePlayerAccount());

    }

    public void OnLoginWrongOK(){
        GameStateManager.GoToState(GameStateType.Login);
    }

    //Download user data
    public IEnumerator RetrievePlayerAccount()
    {
        UIPopup.instance.Show(UIPopup.PopupType.RETRIEVING_DATA);

        // Polls each frame with no timeout until the ServiceManager singleton and its User both
        // exist.
        while(PersistentSingleton<ServiceManager>.instance == null || ServiceManager.User == null){
            yield return new WaitForEndOfFrame();
        }

        // An empty username sends the player to the Login state to choose one; otherwise the full
        // data download starts.
        if(String.IsNullOrEmpty(ServiceManager.User.Username)){
            GameStateManager.GoToState(GameStateType.Login);
        }else{
            StartCoroutine(SetupOutGameData());
        }
    }

    public IEnumerator SetupOutGameData(){

        UIPopup.instance.Show(UIPopup.PopupType.RETRIEVING_DATA);
        
        #region DOWNLOADING DATA
        Debug.Log("Downloading ServiceManager.OutGameUserProfile");
        StartTask();
        // The server's username replaces the locally stored name before any waiting, so later code
        // sees the account's name.
        PlayerAccount.PlayerName = ServiceManager.User.Username;
        // Each of the three download waits below restarts the timer, and CheckTaskTime ends the
        // whole flow with an error popup after 30 seconds.
        while (ServiceManager.OutGameUserProfile == null){
            yield return new WaitForEndOfFrame();
            CheckTaskTime();
        }
         

        Debug.Log("Downloading ServiceManager.OutGameUserProfile.Inventory.IsInited");
        StartTask();
        ServiceManager.OutGameUserProfile.Inventory.RefreshInventory(false, true);

        while (!ServiceManager.OutGameUserProfile.Inventory.IsInited){
            yield return new WaitForEndOfFrame();
            CheckTaskTime();
        }
        
		// Local save happens only after the profile and inventory are both ready, and before the
		// character rotation request.
		PersistentSingleton<ServiceManager>.instance.SaveOutGameDataToLocalFile();

        Debug.Log("Downloading CharacterRotationService.CurrentRotation");
        StartTask();
        PersistentSingleton<ServiceManager>.instance.GetCharacterRotation();

        while (CharacterRotationService.CurrentRotation == null){
            yield return new WaitForEndOfFrame();
            CheckTaskTime();
        }
        #endregion

        // Waits with no timeout for any blocking popup to close before the purchase check.
        while (UIPopup.IsCurrentPopupBlocking)
            yield return null;

        StartTask();
        // Unlike the earlier steps, a timeout here only logs an error and leaves the loop; the
        // flow still finishes and moves on.
        while (!PersistentSingleton<InAppPurchaseManager>.instance.Refreshed && !PersistentSingleton<InAppPurchaseManager>.instance.BillingNotSupported){
            yield return null;                
            if (CheckIfTaskTimeExpired()){
                Debug.LogError("InAppPurchaseManager refresh failed");
                break;
            }
        }

        // Recovery is over once data has loaded, so the next PostEnterGUI pass takes the normal
        // logged-in branch.
        PlayerAccount.IsRecovering = false;

        UIPopup.instance.Hide();
        GoToNextState();
    }

    //Checking if user with UUID exists
    private IEnumerator CheckIfUserUUIDExists(string uuid){
        Debug.Log("Checking if UUID exists " + uuid + "...");
        UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);

        // The one-tenth-second delay comes after the popup is shown and before the task is queued.
        yield return new WaitForSeconds(0.1f); 

        AsyncTask task = new AsyncTask();
        List<string> uuidList = new List<string>();
        uuidList.Add(uuid);
        
        // The service takes a list of IDs; a one-item list holds this device's UUID.
        task.TaskMethod = delegate() { 
            return PersistentSingleton<ServiceManager>.instance.UserService.IsUserDeviceIDExist(uuidList); 
        };
        task.Callback = UserUUIDExistsCallback;
        PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
    }

    private void UserUUIDExistsCallback(object obj, AsyncTask task){
        // Null means the call failed; otherwise the result is cast to bool, so false creates a new
        // user and true logs in with the device UUID.
        if (obj == null){
            ConnectionFailed(OnCrtiticalErrorClick);
        }else{
            if (!(bool)obj){
                Debug.Log("UUID not found in DB");
                CreateUser();
            }else{          //user found. do login
                LoginByDeviceUUID();
            }
        }
    }

    private IEnumerator CheckIfUserNameExists(string username){
        Debug.Log("Checking if player name exists...");
        UIPopup.instance.Show(UIPopup.PopupType.CONNECTING_DB);  

        yield return new WaitForSeconds(0.1f); 

        AsyncTask task = new AsyncTask();
        // The name is escaped with EscapeUsername before the query, as SetUserName does too.
        task.TaskMethod = delegate() { return PersistentSingleton<ServiceManager>.instance.UserService.IsUsernameExist(EscapeUsername(username)); };
        task.Callback = UserNameExistsCallback;
        PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
    }

    private void UserNameExistsCallback(object obj, AsyncTask task){
        if (obj == null){
            ConnectionFailed(OnLoginWrongOK);
        }else{
            if (!(bool)obj){
                Debug.Log("Player name not found in DB");
                SetUserName();
                // Clearing the flag means a later PostEnterGUI pass goes straight to
                // OnLoginSuccess instead of checking the name again.
                loginState.PlayerNameWasEntered = false;
            }else{          //name already taken
                Debug.Log("Player name found in DB!!!");
                // The taken name is cleared so the Login state asks for a new one after OK.
                PlayerAccount.PlayerName = null;
                UIDialog.OnButtonClick[] ok = { OnPlayerNameExistsOK };
                UIPopup.instance.Show(UIPopup.PopupType.PLAYER_NAME_EXISTS, ok);
            }
        }
    }

    public void OnPlayerNameExistsOK(){
        GameStateManager.GoToState(GameStateType.Login);
    }

    public void CreateUserWithSocialID(){
        CreateUser();
    }

    //Creating user
    private void CreateUser(){
        Debug.Log("Creating user..");
        User user = new User();
        // With an active social session, the new user also carries the GameCenter or Google Play
        // ID for the current platform.
        if(PersistentSingleton<SocialManager>.instance.IsLoggedIn){
            if(PersistentSingleton<SocialManager>.instance.CurrentPlatform == SocialPlatform.GameCenter){
                user.GameCenterId = PersistentSingleton<SocialManager>.instance.UserID;
            }
            if(PersistentSingleton<SocialManager>.instance.CurrentPlatform == SocialPlatform.GooglePlayGameServices){
                user.GooglePlayId = PersistentSingleton<SocialManager>.instance.UserID;
            }

            //Clearing UUID if social ID is not NULL
            if(!String.IsNullOrEmpty(PlayerAccount.PlayerSocialID)){
                Debug.Log("Clearing UUID...");
                PlayerAccount.PlayerUUID = null;
            }
        }

		user.DevicesList = new List<string>();
        user.DevicesList.Add(PlayerAccount.PlayerUUID);
        AsyncTask task = new AsyncTask();
        // The delegate captures the local user, and the service's returned User goes to
        // CreateUserCallback.
        task.TaskMethod = delegate() { return PersistentSingleton<ServiceManager>.instance.UserService.AddUser(user); };
        task.Callback = CreateUserCallback;
        PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
	}
	
	/// <summary>
	/// Runs after the user is registered; on success, CreateUserProfileCallback logs in by social
	/// ID or device UUID, so creation ends in the same login path as an existing account.
	/// </summary>
	private void CreateUserProfile(int userId){
        Debug.Log("Creating user profile..");
        UserProfile up = new UserProfile();
       
        AsyncTask task = new AsyncTask();
        task.TaskMethod = delegate() { return PersistentSingleton<ServiceManager>.instance.UserProfileService.AddUserProfile(userId); };
        task.Callback = CreateUserProfileCallback;
        PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
	}

    private void SetUserName(){
        Debug.Log("Updating player name..");
        // The local User takes the new name before the server call; the escaped form is sent with
        // its UserId.
        ServiceManager.User.Username = PlayerAccount.PlayerName;

        AsyncTask task = new AsyncTask();
        task.TaskMethod = delegate() { return PersistentSingleton<ServiceManager>.instance.UserService.SetUsername(ServiceManager.User.UserId, EscapeUsername(ServiceManager.User.Username)); };
        task.Callback = SetUserNameCallback;
        PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
    }

    private void CreateUserCallback(object obj, AsyncTask task){
        User user = (obj as User);
        if (user != null){
            Debug.Log("User registered");
            CreateUserProfile(user.UserId);
        }else{
            Debug.Log("Couldn't create user!");
            UIDialog.OnButtonClick[] ok = { OnInvalidUsernameOK };
            UIPopup.instance.Show(UIPopup.PopupType.CANT_CREATE_ACCOUNT, ok);
        }
    }

	private void CreateUserProfileCallback(object obj, AsyncTask task){
        UserProfile userProfile = (obj as UserProfile);
        if (userProfile != null){
            Debug.Log("User profile created");
            if(PersistentSingleton<SocialManager>.instance.IsLoggedIn){
                LoginBySocialID();
            }else{
                LoginByDeviceUUID();
            }
        }else{
            ConnectionFailed(OnCrtiticalErrorClick);
        }
	}

    private void SetUserNameCallback(object obj, AsyncTask task){
        User user = (obj as User);
        if (user != null){
            // The server marks a rejected name by returning one of four marker strings in
            // Username; each clears the stored name and shows its popup, and any other name counts
            // as accepted and starts the data download.
            if(user.Username == "INVALID_NAME_WRONG_CHARACTERS"){
                Debug.Log("SetUserNameCallback: " + user.Username);
                PlayerAccount.PlayerName = null;
                UIDialog.OnButtonClick[] ok = { OnInvalidUsernameOK };
                UIPopup.instance.Show(UIPopup.PopupType.INVALID_USERNAME, ok);
            }else if(user.Username == "INVALID_NAME_NULL_OR_EMPTY"){
                Debug.Log("SetUserNameCallback: " + user.Username);
                PlayerAccount.PlayerName = null;
                UIDialog.OnButtonClick[] ok = { OnInvalidUsernameOK };
                UIPopup.instance.Show(UIPopup.PopupType.USERNAME_NULL_OR_EMPTY, ok);
            }else if(user.Username == "INVALID_NAME_TOO_LONG"){
                Debug.Log("SetUserNameCallback: " + user.Username);
                PlayerAccount.PlayerName = null;
                UIDialog.OnButtonClick[] ok = { OnInvalidUsernameOK };
                UIPopup.instance.Show(UIPopup.PopupType.USERNAME_TOO_LONG, ok);
            }else if(user.Username == "INVALID_NAME_TOO_SHORT"){
                Debug.Log("SetUserNameCallback: " + user.Username);
                PlayerAccount.PlayerName = null;
                UIDialog.OnButtonClick[] ok = { OnInvalidUsernameOK };
                UIPopup.instance.Show(UIPopup.PopupType.USERNAME_TOO_SHORT, ok);
            }else{
                StartCoroutine(SetupOutGameData());
            }
        }else{
            ConnectionFailed(OnCrtiticalErrorClick);
        }
    }

    public void OnInvalidUsernameOK(){
        GameStateManager.GoToState(GameStateType.Login);
    }

    public void UpdateUUID(){
        Debug.Log("Updating player's UUID");
        // Does nothing when the current UUID is already listed; otherwise it is added locally
        // before the server call, and the callback only logs the result.
        if(ServiceManager.User.DevicesList.Contains(PlayerAccount.PlayerUUID))
            return;

        ServiceManager.User.DevicesList.Add(PlayerAccount.PlayerUUID);
        AsyncTask task = new AsyncTask();
        task.TaskMethod = delegate() { return PersistentSingleton<ServiceManager>.instance.UserService.AddNewDevice(ServiceManager.User.UserId, PlayerAccount.PlayerUUID); };
        task.Callback = UpdateUUIDCallback;
        PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
    }

    private void UpdateUUIDCallback(object obj, AsyncTask task){
        User user = (obj as User);
        if (user != null){
            Debug.Log("Updated player's UUID");
        }else{
            Debug.Log("Couldn't update player's UUID!");
        }
    }
    
    //Check download data timeout
    private void StartTask(){
        // Example: a step started at Time.time 12 fails once Time.time passes 42.
        startedTaskTime = Time.time;
    }

    private void CheckTaskTime(){
        if (startedTaskTime + maxTaskTime < Time.time){
            // Stops every coroutine on this component, which includes the download loop that
            // called it, before showing the error popup.
            StopAllCoroutines();
            ConnectionFailed(OnCrtiticalErrorClick);
        }
    }

    private bool CheckIfTaskTimeExpired(){
        // Same 30-second test as CheckTaskTime, but with no side effects, so the caller decides
        // what to do.
        return startedTaskTime + maxTaskTime < Time.time;
    }
    
    public void ConnectionFailed(){
        ConnectionFailed(OnCrtiticalErrorClick);
    }

    private void ConnectionFailed(UIDialog.OnButtonClick RetryAction){
		// Offline mode is offered as a second button only when both flags allow it; the first
		// button always runs the given retry action.
		if (GalmetecPrefs.CanEnterOfflineMode && LoadingMenuState.CanLoadMain)
			UIPopup.instance.Show(UIPopup.PopupType.CRITICAL_SERVER_ERROR_OFFLINE, 
								  new UIDialog.OnButtonClick[]{
										RetryAction,
										OnOfflineOK
			});
		else
			UIPopup.instance.Show(UIPopup.PopupType.CRITICAL_SERVER_ERROR, 
								  new UIDialog.OnButtonClick[]{
										RetryAction
			});
    }

    private void OnCrtiticalErrorClick(){
        // If still in ConnectingDB, the check flow is re-run in place; otherwise the state is
        // re-entered, which runs it from EnterGUI.
        if(GameStateManager.Current.Type == GameStateType.ConnectingDB){
            UILogin menu = UIMenuManager.GoToMenu(UIMenuType.Login) as UILogin;
            menu.Hide();
            StartCoroutine(PostEnterGUI());

            // SetupOutGameData waits for OutGameUserProfile, so it is requested again when a User
            // exists but the profile never arrived.
            if(ServiceManager.OutGameUserProfile == null && ServiceManager.User != null)
                PersistentSingleton<ServiceManager>.instance.GetUserProfile(ServiceManager.User.UserId);
        }else{
            GameStateManager.GoToState(GameStateType.ConnectingDB);
        }
    }
    
	private void OnOfflineOK(){
		// Both offline flags are set before the local profile is initialised and the next state is
		// chosen.
		NetworkManager.isOfflineMode = ServiceManager.ServiceCrash = true;
		PlayerAccount.SetOffline();
		PersistentSingleton<ServiceManager>.instance.InitUserProfile();
        GoToNextState();
	}

    //Events
    protected override void RegisterLogicEvents(){ }
    protected override void UnregisterLogicEvents(){ }
    protected override void RegisterGUIEvents(){
        // Login results are wired only while the GUI is active, so OnLoginResult fires only
        // between RegisterGUIEvents and UnregisterGUIEvents.
        PersistentSingleton<ServiceManager>.instance.LoginCallback += OnLoginResult;
    }

    protected override void UnregisterGUIEvents(){
        // The Unity object check skips unsubscribing when the ServiceManager singleton is already
        // gone.
        if(PersistentSingleton<ServiceManager>.instance){
            PersistentSingleton<ServiceManager>.instance.LoginCallback -= OnLoginResult;
        }
    }

    //Util
    private IGameState GoToNextState(){
        // The first run offers the tutorial; UITutorial keeps the player's choice and goes on.
        if (!GalmetecPrefs.HasKey(PrefsKeys.TutorialShown)) {
            UITutorial.instance.BringIn();
            return null;
        }
        // Returns the entered state, or null when the tutorial is shown instead.
        return GameStateManager.GoToState(GameStateType.MainMenu);
    }

    public static string EscapeUsername(string value){
        // Adds a backslash before each slash, backslash and double quote; for example a/b"c
        // becomes a\/b\"c, and a null value throws at value.Length.
        StringBuilder sb = new StringBuilder(value.Length);
        foreach(char c in value){
            switch(c){
                case '/':
                    sb.AppendFormat("{0}{1}",'\\','/');
                    break;
                case '\\':
                    sb.AppendFormat("{0}{0}",'\\');
                    break;
                case '"':
                        sb.AppendFormat("{0}{1}",'\\','"');
                        break;
                default:
                    sb.Append(c);
                    break;
            }
        }
        return sb.ToString();
    }
}
