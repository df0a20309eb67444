/*
 * Connects the logged-in player to an XMPP server through the Matrix library and keeps a friend
 * list with online, playing and last-activity state. It also handles friend requests both ways,
 * passes chat messages on, and hands game-invite parties to matchmaking. Connect starts a
 * background thread that builds the library client; the library handlers turn roster, presence,
 * message and last-activity data into XmppEvent records on a locked queue. The Worker coroutine
 * wakes every half second, drains that queue into Contacts, ContactsInvited and invitations, and
 * raises the public events. It also reconnects whenever the status falls back to notConnected.
 * Initialize must run only once the player name is known, because both the login name and the
 * password are derived from it.
 */
using Assets;
using Assets._Client;
using Assets._Data;
using Assets._Debug;
using _GUI._Daikon.Menu.Play;
using Assets._Network;
using Galmetec.ServerEngine.Client.Service;
using Galmetec.ServerEngine.Client.Threading;
using Matrix;
using Matrix.License;
using Matrix.Xml;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Register;
using Matrix.Xmpp.Roster;
using Matrix.Xmpp.RosterItemExchange;
using Matrix.Xmpp.Sasl;
using Others.Extension;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;

public class XmppClient : PersistentSingleton<XmppClient>, IMessageClient
{
    public const string server = "xmpp.twba.example";
    /// <summary>
    /// Appended to the lowercased user name before hashing in ConnectionWorker to form the account
    /// password.
    /// </summary>
    private const string salt = "SALT_PLACEHOLDER";
    public MatchmakingWithFriends matchmakingWithFriends;
    private Matrix.Xmpp.Client.XmppClient xmppClient;
    private PresenceManager presenceManager;
    private RosterManager rosterManager;

    public bool _debugGUI = false;
    private string userName;

    /// <summary>
    /// Handed to LicenseManager on the first ConnectionWorker run; isLicensed keeps later
    /// reconnects from setting it again.
    /// </summary>
    public string license = "LICENSE_PLACEHOLDER";

    /// <summary>
    /// Confirmed friends keyed by lowercased name. The Worker fills it from onRosterItem events and
    /// empties it on rosterStart; remove events and DeleteFriend take single entries out.
    /// </summary>
    public Dictionary<string, XmppContact> Contacts = new Dictionary<string, XmppContact>();

    /// <summary>
    /// Outgoing friend requests still pending on the other side (roster subscription none with ask
    /// subscribe), keyed by lowercased name. An entry leaves once the same user arrives as a full
    /// contact or is removed.
    /// </summary>
    public Dictionary<string, XmppContact> ContactsInvited = new Dictionary<string, XmppContact>();

    /// <summary>
    /// Incoming friend requests keyed by the name as sent, with a case-insensitive comparer, so
    /// Invite("alice") still finds a request stored under "Alice".
    /// </summary>
    private Dictionary<string, XmppContact> invitations = new Dictionary<string, XmppContact>(StringComparer.OrdinalIgnoreCase);

    private bool registered = true;

    /// <summary>
    /// Set by the login, close and error handlers and by Close, and read by Worker and IsConnected;
    /// notConnected makes Worker reconnect on its next tick.
    /// </summary>
    private enum XmppConnectionStatus
    {
        notConnected,
        connecting,
        connected,
    }

    private enum XmppEventType
    {
        message,
        presence,
        presenceUnavailable,
        presenceAvailable,
        rosterStart,
        rosterEnd,
        onRosterItem,
        onSubscribe,
        lastActivity,
        invite,
        remove,
    }

    /// <summary>
    /// Queue entry pairing an event kind with its payload: an XmppMessage for message, an
    /// XmppContact for most others, and nothing for rosterStart and rosterEnd.
    /// </summary>
    private class XmppEvent
    {
        public XmppEventType type;
        public object data;

        public XmppEvent(XmppEventType type)
        {
            this.type = type;
        }

        public XmppEvent(XmppEventType type, object data)
        {
            this.type = type;
            this.data = data;
        }
    }
    private XmppConnectionStatus connectionStatus;


    /// <summary>
    /// Every event below is raised through CallEvent, so a subscriber that throws is logged and the
    /// Worker loop carries on with later events.
    /// </summary>
    public event Action<XmppContact> OnAddContact;
    public event Action<XmppContact> OnRemoveContact;
    public event Action<string, XmppStatus> OnLastActivityChange;
    public event Action<string, string> OnMessageReceived;
    public event Action<string, string, DateTime> OnOfflineMessageReceived;

    public event Action<XmppContact> OnXmppBecomeFriendInvitationReceived;
    public event Action<XmppContact> OnXmppBecomeFriendInvitationRemove;
    public event Action<string, XmppStatus> OnXmppStatusReceived;
    /// <summary>
    /// Raised from Initialize, after matchmakingWithFriends has been created.
    /// </summary>
    public event Action OnMatchMakinInitialized;
    public event Action<List<string>> OnInitializeGameWithFriends;
    /// <summary>
    /// Raised once per roster load, when 10 seconds pass in Worker with no new contact added.
    /// </summary>
    public event Action OnAllContactsDownloaded;
    /// <summary>
    /// Raised at the end of Clear, after the client has been reset and Start has run again.
    /// </summary>
    public event Action OnReconnect;

    /// <summary>
    /// Hand-off between the library's event handlers and the Worker coroutine; only touched under a
    /// lock on itself through AddToQueue and GetFromQueue.
    /// </summary>
    private Queue<XmppEvent> xmppEvents = new Queue<XmppEvent>();


    /// <summary>
    /// Users who show up with subscription "to" and no pending ask, keyed by lowercased name. Their
    /// subscribe requests are approved at once in presenceManager_OnSubscribe, and their presence
    /// is stored here instead of being queued. An entry leaves when the roster reports them as a
    /// full contact or removed.
    /// </summary>
    private Dictionary<string, XmppContact> AutoAcceptList = new Dictionary<string, XmppContact>();

    /// <summary>
    /// Kept so Clear can stop the exact coroutine instance that Initialize started.
    /// </summary>
    private IEnumerator workerRoutine;

    /// <summary>
    /// Skips a null delegate and logs any exception. Without the catch, a throwing subscriber would
    /// end the Worker coroutine, which calls these from inside its loop.
    /// </summary>
    private void CallEvent( Action method)
    {
        try
        {
            if (method != null)
            {
                method();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e + "  " + e.StackTrace);
        }
    }
    /// <summary>
    /// Same null check and logging as above; the two- and three-argument overloads below repeat it.
    /// </summary>
    private void CallEvent<T>(Action<T> method,T arg)
    {
        try
        {
            if (method != null)
            {
                method(arg);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e + "  " + e.StackTrace);
        }
    }

    private void CallEvent<T1, T2>(Action<T1,T2> method, T1 arg1,T2 arg2)
    {
        try
        {
            if (method != null)
            {
                method(arg1, arg2);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e + "  " + e.StackTrace);
        }
    }

    private void CallEvent<T1, T2, T3>(Action<T1, T2, T3> method, T1 arg1, T2 arg2, T3 arg3)
    {
        try
        {
            if (method != null)
            {
                method(arg1, arg2, arg3);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e + "  " + e.StackTrace);
        }
    }

    /// <summary>
    /// The lock is needed because handlers may enqueue while the Worker is dequeuing.
    /// </summary>
    private void AddToQueue(XmppEvent jEvent)
    {
        lock (xmppEvents)
        {
            xmppEvents.Enqueue(jEvent);
        }
    }

    /// <summary>
    /// The count check and the Dequeue share one lock so they cannot be split. An empty queue
    /// yields false and null, which ends the Worker's drain loop.
    /// </summary>
    private bool GetFromQueue(out XmppEvent jEvent)
    {
        lock (xmppEvents)
        {
            if (xmppEvents.Count == 0)
            {
                jEvent = null;
                return false;
            }
            jEvent = xmppEvents.Dequeue();
        }
        return true;
    }

    /// <summary>
    /// Initialize needs PlayerName for the login and the password hash, so a logged-out player
    /// defers it until the name is set. Clear calls Start again to repeat this choice.
    /// </summary>
    private void Start()
    {
        if (PlayerAccount.IsLoggedIn)
        {
            Initialize();
        }
        else
        {
            PlayerAccount.OnPlayerNameSet += OnPlayerNameSet;
        }
    }

    // this method is called only once to make client re-initialize with correct player name
    private void OnPlayerNameSet(string username)
    {
        Initialize();
        // Removing the handler here makes it fire once; a later Start subscribes again if the
        // player is still logged out.
        PlayerAccount.OnPlayerNameSet -= OnPlayerNameSet;
    }

    /// <summary>
    /// Relies on the GameStateType order: values from home_city up to, but not including, lobby
    /// count as Playing. Everything else, lobby included, counts as Online.
    /// </summary>
    private void PlayerGameStatusChange(GameStateType type)
    {
        if (type >= GameStateType.home_city && type < GameStateType.lobby)
        {
            SetStatus(XmppStatus.Playing);
        }
        else
        {
            SetStatus(XmppStatus.Online);
        }
    }

    private void Initialize()
    {
        userName = PlayerAccount.PlayerName;

        // Connect returns at once; login finishes later on the connect thread, so IsConnected
        // stays false for a while after this.
        Connect();

        // Matchmaking is created after Connect has been started but before OnMatchMakinInitialized
        // is raised, so subscribers can use it.
        matchmakingWithFriends = MatchmakingWithFriends.Create(this);
        matchmakingWithFriends.onLobbyCancel += OnMatchMakingLobbyCancel;


        PersistentSingleton<GameStateManager>.instance.onStateChanged += PlayerGameStatusChange;
        CallEvent(OnMatchMakinInitialized);

        // Started last, so the first drain of the queue happens half a second after
        // initialization.
        workerRoutine = Worker();
        StartCoroutine(workerRoutine);
    }

    /// <summary>
    /// The local pick list is dropped whoever cancelled; byPlayer is not used.
    /// </summary>
    private void OnMatchMakingLobbyCancel(string byPlayer)
    {
        _friendsInvitedToGame.Clear();
    }

    private void ChangeStatusToInGame()
    {
        SetStatus(XmppStatus.Playing);
    }

    /// <summary>
    /// The team and float arguments are ignored; only the status change matters.
    /// </summary>
    private void ChangeStatusToOnline(Team team, float f)
    {
        SetStatus(XmppStatus.Online);
    }

    private void ChangeStatusToOnline()
    {
        SetStatus(XmppStatus.Online);
    }

    /// <summary>
    /// True only between OnLogin and a close, an error or Close. Invite, DeleteFriend and the
    /// invitation answers return early while this is false.
    /// </summary>
    public bool IsConnected
    {
        get
        {
            return connectionStatus == XmppConnectionStatus.connected;
        }
    }

    public void LateUpdate()
    {
        // GetKey is true on every frame F1 is held, so the flag flips once per frame for as long
        // as the key stays down.
        if (Input.GetKey(KeyCode.F1))
        {
            _debugGUI = !_debugGUI;
        }
    }


    /// <summary>
    /// Nothing is sent and no event is raised unless friends were picked through
    /// AddFriendInvitationToGame. The event receives the live list itself, not a copy.
    /// </summary>
    public void InitializeGameWithFriends(string mapName, MatchmakingMode roomTag)
    {

        if (_friendsInvitedToGame.Count > 0)
        {
            matchmakingWithFriends.Invite(_friendsInvitedToGame, mapName, roomTag);
            CallEvent(OnInitializeGameWithFriends, _friendsInvitedToGame);
        }
        
    }

    public IEnumerable<string> CurrentRecievedPartyMembers()
    {
        // List.Remove drops only the first exact, case-sensitive match of the local name.
        var partyMembers = matchmakingWithFriends.CurrentInvites.Select(s => s.Name).ToList();
        partyMembers.Remove(userName);
        return partyMembers;
    }

    /// <summary>
    /// Runs on Unity's main thread. On each half-second tick it first checks the connection: if
    /// disconnected, it tears down and reconnects, or stops for good in offline mode, and skips the
    /// queue for that tick. Otherwise it drains every queued event and then checks whether the
    /// roster download has gone quiet.
    /// </summary>
    private IEnumerator Worker()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            // Connect sets the status to connecting right away, so later ticks do not start
            // another connection until an error or close handler resets it.
            if (connectionStatus == XmppConnectionStatus.notConnected)
            {
                Close();
                // Ends the coroutine; only Clear, through Start and Initialize, starts a new one.
                if (NetworkManager.isOfflineMode)
                    yield break;
                Connect();
                continue;
            }

            XmppEvent jEvent;

            while (GetFromQueue(out jEvent))
            {

                switch (jEvent.type)
                {
                    case XmppEventType.message: {
                        XmppMessage msg = (jEvent.data as XmppMessage);
                        // A delay stamp means the server held the message while this client was
                        // away, so it goes to the offline event with its timestamp.
                        if (msg.Stamp != null)
                        {
                            CallEvent(OnOfflineMessageReceived, msg.From, msg.Message,msg.Stamp.Value);

                        }
                        else
                        {
                            CallEvent(OnMessageReceived,msg.From, msg.Message);
                        }
                        break;
                    }
                    case XmppEventType.onSubscribe:
                    {
                        var data = jEvent.data as XmppContact;
                        // A repeated request from the same user replaces the old entry, because
                        // the dictionary ignores case.
                        invitations[data.Name] = data;
                        CallEvent(OnXmppBecomeFriendInvitationReceived, data);
                        break;
                    }

                    case XmppEventType.presence:
                    case XmppEventType.presenceUnavailable:
                    case XmppEventType.presenceAvailable:
                    {
                        // The payload is a fresh contact built from the presence; only its Status
                        // is copied onto the stored contact.
                        var offlineData = (jEvent.data as XmppContact);
                        XmppContact contact;

                        // Presence for names not yet in Contacts is dropped, for example presence
                        // that arrives before the roster item.
                        if (Contacts.TryGetValue(offlineData.NameLowerCase, out contact))
                        {
                            // An ordinary presence that maps to Offline (any show other than chat
                            // or dnd) is ignored; only an explicit unavailable presence can mark a
                            // known contact offline.
                            if (offlineData.Status == XmppStatus.Offline && jEvent.type == XmppEventType.presence)
                            { break; }

                            // The event fires only on a real change: Online to Playing fires,
                            // Online to Online does not.
                            bool fireEvent = !(contact.Status == offlineData.Status);
                            contact.Status = offlineData.Status;
                            if (fireEvent)
                            {
                                CallEvent(OnXmppStatusReceived,contact.Name, contact.Status);
                            }
                        }

                        break;
                    }
                    case XmppEventType.lastActivity:
                    {
                        var offlineData = (jEvent.data as XmppContact);
                        XmppContact contact;


                        // Activity for unknown names is dropped; the event carries the new time's
                        // contact name with its current status.
                        if (Contacts.TryGetValue(offlineData.NameLowerCase, out contact))
                        {
                            contact.LastActivity = offlineData.LastActivity;
                            CallEvent(OnLastActivityChange, offlineData.Name,contact.Status);
                        }

                        break;
                    }
                    case XmppEventType.onRosterItem: {
                        XmppContact contact = jEvent.data as XmppContact;
                        string lowerName = contact.NameLowerCase;
                        // Later roster items with the same lowercased name are ignored, but the
                        // invitation cleanup below still runs for them.
                        if (!Contacts.ContainsKey(lowerName)) {
                            // Each new contact pushes back the 10-second quiet period that decides
                            // when the roster counts as fully downloaded.
                            lastContactReceived = Time.time;
                            Contacts.Add(lowerName, contact);
                            CallEvent(OnAddContact, contact);
                            if (contact.Status == XmppStatus.Offline) {
                                // The reply to this query is turned into a lastActivity event in
                                // XmppClientOnOnIq.
                                this.GetLastActivity(contact.JID);
                            }
                            // The user has become a friend, so any pending outgoing request for
                            // them is resolved.
                            ContactsInvited.Remove(lowerName);
                        }
                        // Becoming a friend also settles any incoming request from that user, so
                        // it is dropped and listeners are told.
                        if (invitations.ContainsKey(contact.Name)) {
                            invitations.Remove(contact.Name);
                            CallEvent(OnXmppBecomeFriendInvitationRemove, contact);
                        }
                        break;
                    }
                    case XmppEventType.rosterStart: {
                        // A new roster load starts from an empty list, and clearing the flag lets
                        // OnAllContactsDownloaded fire again.
                        allContactsEventFired = false;
                        lastContactReceived = Time.time;
                        Contacts.Clear();
                        break;
                    }
                    case XmppEventType.invite: {
                        XmppContact contact = jEvent.data as XmppContact;
                        // The indexer overwrites, so repeated pending items for one user keep a
                        // single entry.
                        ContactsInvited[contact.NameLowerCase] = contact;
                        break;
                    }
                    case XmppEventType.remove: {
                        XmppContact data = jEvent.data as XmppContact;
                        string lowName = data.NameLowerCase;
                        // TryGetValue replaces data with the stored contact, so OnRemoveContact
                        // receives the same instance that OnAddContact handed out. lowName was
                        // read before data could become null.
                        if (Contacts.TryGetValue(lowName, out data))  {
                            Contacts.Remove(lowName);
                            CallEvent(OnRemoveContact, data);
                        }
                        if (ContactsInvited.TryGetValue(lowName, out data)) {
                            ContactsInvited.Remove(lowName);
                        }
                        break;
                    }
                }
            }

            // Example: if the last contact was added at 100.0 seconds, the event fires on the
            // first tick after 110.0 and then stays silent until the next rosterStart. Before any
            // roster arrives, lastContactReceived is 0, so the event also fires on the first
            // connected tick after 10 seconds of play.
            if (!allContactsEventFired && Time.time - lastContactReceived > 10)
            {
                allContactsEventFired = true;
                CallEvent(OnAllContactsDownloaded);
            }
        }
    }

    private Thread connectThread;
    private bool isLicensed;
    /// <summary>
    /// After the first login, later reconnects turn AutoRoster off so the roster is not fetched
    /// again; Clear resets this flag.
    /// </summary>
    private bool ConnectedOnce = false;
    /// <summary>
    /// Failures since the last successful login; each one adds a second to the reconnect wait, up
    /// to 30.
    /// </summary>
    private int connectionFails;
    private float lastContactReceived;
    private bool allContactsEventFired;

    public bool IsUserInvitedToFriends(string username)
    {
        // Keys are lowercased, so the lookup works for any capitalization of the name.
        return ContactsInvited.ContainsKey(username.ToLowerMemOpti());
    }
    
    public XmppContact GetFriendFromList(string username)
    {
        XmppContact contact = null;
        // Leaves contact null when the name is not a friend, so callers get null back.
        Contacts.TryGetValue(username.ToLowerMemOpti(),out contact);
        return contact;
    }


    /// <summary>
    /// Each call builds a new thread, and through ConnectionWorker a new library client. The status
    /// is set before the thread starts so the Worker does not start a second connection meanwhile.
    /// Passing true makes the new client try to register the account.
    /// </summary>
    private void Connect(bool register = false)
    {
        connectionStatus = XmppConnectionStatus.connecting;
        connectThread = new Thread(() => { ConnectionWorker(register); });
        connectThread.Start();
    }
    public string UserName
    {
        get
        {
            return userName;
        }
    }

    /// <summary>
    /// Runs on the thread started by Connect. It builds a fresh client for userName, with the
    /// platform name as the resource, and derives the password. It then sets the starting presence,
    /// attaches handlers, waits out the back-off and opens the connection.
    /// </summary>
    private void ConnectionWorker(bool register)
    {
        if (!isLicensed)
        {
            var licenseKey = license;
            LicenseManager.SetLicense(licenseKey);
            isLicensed = true;
        }
        xmppClient = new Matrix.Xmpp.Client.XmppClient();

        xmppClient.SetUsername(userName);

        xmppClient.SetResource(Application.platform.ToString());

        xmppClient.SetXmppDomain(server);

        // The password is the Base64 of SHA-1 over the UTF-8 bytes of the lowercased name plus
        // salt. The 20-byte hash becomes a 28-character string, and it is the same for any
        // capitalization of the name and on every reconnect.
        using (var sha = new SHA1Managed())
        {
            var data = Encoding.UTF8.GetBytes(userName.ToLowerMemOpti() + salt);
            var hash = sha.ComputeHash(data);
            xmppClient.Password = Convert.ToBase64String(hash);
        }

        xmppClient.Status = "TWBA Client";
        // A reconnect keeps the last chosen status; for example, Playing is sent as dnd.
        xmppClient.Show = TranslateToXmmpStatus(_currentStatus);

        xmppClient.Compression = false;
        xmppClient.StartTls = false;
        xmppClient.AutoReplyToPing = true;
        xmppClient.AutoRoster = !ConnectedOnce;
        // Only the retry from xmppClient_OnAuthError passes true, so a failed login leads to an
        // attempt to create the account with the same credentials.
        if (register)
        {
            xmppClient.RegisterNewAccount = true;
            xmppClient.OnRegisterInformation += xmppClient_OnRegisterInformation;
            xmppClient.OnRegisterError += xmppClient_OnRegisterError;
            xmppClient.OnRegister += xmppClient_OnRegister;
        }

        xmppClient.OnAuthError += xmppClient_OnAuthError;
        xmppClient.OnBindError += XmppClientOnOnBindError;
        xmppClient.OnError += XmppClientOnOnError;
        xmppClient.OnMessage += xmppClient_OnMessage;
        xmppClient.OnIq += XmppClientOnOnIq;

        presenceManager = new PresenceManager(xmppClient);
        // Incoming subscribe requests go to presenceManager_OnSubscribe, which may approve them at
        // once.
        presenceManager.OnSubscribe += presenceManager_OnSubscribe;

        rosterManager = new RosterManager(xmppClient);
        rosterManager.OnRosterExchange += rosterManager_OnRosterExchange;

        // Kept in a field so Close can detach the same delegate instance; detaching a newly
        // written lambda would not match.
        presenceUnavailableDelegate = (sender,e)=>presenceManager_OnPresence(sender, e, XmppEventType.presenceUnavailable);

        presenceManager.OnUnavailablePresence += presenceUnavailableDelegate;

        xmppClient.OnRosterStart += xmppClient_OnRosterStart;
        xmppClient.OnRosterEnd += xmppClient_OnRosterEnd;
        xmppClient.OnRosterItem += xmppClient_OnRosterItem;

        presenceDelagate = (sender, e) => presenceManager_OnPresence(sender, e, XmppEventType.presence);

        xmppClient.OnPresence += presenceDelagate;

        xmppClient.OnClose += XmppClientOnOnClose;
        xmppClient.OnLogin += XmppClientOnOnLogin;

        presenceDelagate = (sender, e) =>
            presenceManager_OnPresence(sender, e, XmppEventType.presence);

        // Back-off before opening: no wait after 0 failures, 3 seconds after 3, and 30 seconds for
        // anything from 30 up. It blocks only this connect thread.
        Thread.Sleep(Mathf.Min(connectionFails, 30) * 1000);

        xmppClient.Open();
    }

    /// <summary>
    /// A successful login resets the back-off and marks the client connected, so the Worker starts
    /// draining the queue.
    /// </summary>
    private  void XmppClientOnOnLogin(object sender, Matrix.EventArgs eventArgs)
    {
        connectionFails = 0;
        this.ConnectedOnce = true;
        connectionStatus = XmppConnectionStatus.connected;
    }

    /// <summary>
    /// Setting notConnected makes the Worker tear down and reconnect on its next tick.
    /// </summary>
    private void XmppClientOnOnClose(object sender, Matrix.EventArgs eventArgs)
    {
        Debug.LogError("lost connection with xmpp server");
        connectionStatus = XmppConnectionStatus.notConnected;
    }

    private void rosterManager_OnRosterExchange(object sender, RosterExchangeEventArgs e)
    {
        Debug.LogError("Exchange " + e.Exchange);
    }

    public bool HasFriendsInPartyLocal
    {
        get
        {
            return _friendsInvitedToGame.Count > 0;
        }
    }

    /// <summary>
    /// Shared by normal and unavailable presence. A presence with no show is ignored unless it is
    /// an unavailable one. Users in AutoAcceptList have their status stored in place, to be copied
    /// onto their contact when the roster later confirms them; everyone else produces a queued
    /// event. Example: show dnd becomes Playing.
    /// </summary>
    private void presenceManager_OnPresence(object sender, PresenceEventArgs e, XmppEventType eventType)
    {
        if (e.Presence.Show != Show.NONE || eventType == XmppEventType.presenceUnavailable)
        {
            XmppContact contact;
            // Lowercased to match the keys of AutoAcceptList.
            if (AutoAcceptList.TryGetValue(e.Presence.From.User.ToLowerMemOpti(), out contact))
            {
                contact.Status = TranslateShowToXmppStatus(e.Presence.Show);
            }
            else
            {
                contact = new XmppContact(e.Presence.From.User);
                var evet = new XmppEvent(eventType);
                evet.data = contact;
                contact.Status = TranslateShowToXmppStatus(e.Presence.Show);
                AddToQueue(evet);
            }
        }
    }

    /// <summary>
    /// Any result IQ whose query has a numeric seconds attribute is read as idle time. For example,
    /// seconds="3600" gives a LastActivity one hour before the current UTC time. Values that are
    /// not numbers are ignored.
    /// </summary>
    private void XmppClientOnOnIq(object sender, IqEventArgs iqEventArgs)
    {
        Iq iq = iqEventArgs.Iq;

        if (iq.Type == IqType.result && iq.Query != null && iq.Query.HasAttribute("seconds"))
        {
            int seconds;
            if (Int32.TryParse(iq.Query.GetAttribute("seconds"), out seconds))
            {
                var contact = new XmppContact(iq.From.User);

                var evet = new XmppEvent(XmppEventType.lastActivity, contact);
                contact.LastActivity = DateTime.UtcNow - TimeSpan.FromSeconds(seconds);

                AddToQueue(evet);
            }
        }
    }

    public List<string> FriendsInvitedToGame
    {
        get
        {
            // Returns the live list, so callers see, and can change, later picks.
            return _friendsInvitedToGame;
        }
    }

    /// <summary>
    /// Builds the message from the sender's user part and the body. A server delay element marks a
    /// message that was stored while this client was away. Messages with no sender user are dropped
    /// before queuing.
    /// </summary>
    private void xmppClient_OnMessage(object sender, MessageEventArgs e)
    {
        string username = e.Message.From.User;
        string message = e.Message.Body;

        XmppMessage xMessage = new XmppMessage(username, message);

        if (e.Message.Delay != null) // msg stored on server
        {
            xMessage.Stamp = e.Message.Delay.Stamp;
        }

        if (String.IsNullOrEmpty(username))
        {
            return;
        }

        var evet = new XmppEvent(XmppEventType.message, xMessage);
        AddToQueue(evet);
    }

    /// <summary>
    /// A login failure is treated as a missing account: the current client is torn down and a new
    /// connection is opened with registration turned on.
    /// </summary>
    private void xmppClient_OnAuthError(object sender, SaslEventArgs e)
    {
        Debug.LogWarning("auth error, trying create user...");
        Close();
        Connect(true);
    }

    /// <summary>
    /// Sends a last-activity query to the contact; the seconds value in the reply is read by
    /// XmppClientOnOnIq.
    /// </summary>
    private void GetLastActivity(string jid)
    {
        Iq iq = new LastIq() {
            Type = IqType.get,
            To = jid
        };

        this.xmppClient.IqFilter.SendIq(iq, LastResponse);
    }

    private void LastResponse(object sender, IqEventArgs e)
    {
    }

    /// <summary>
    /// chat maps to Online and dnd to Playing; every other show, including NONE, maps to Offline.
    /// The method below is the reverse for Online and Playing, so those two survive a round trip.
    /// </summary>
    private XmppStatus TranslateShowToXmppStatus(Matrix.Xmpp.Show status)
    {
        switch (status)
        {
            case Show.chat:
                return XmppStatus.Online;
            case Show.dnd:
                return XmppStatus.Playing;
            default:
                return XmppStatus.Offline;
        }
    }

    private Matrix.Xmpp.Show TranslateToXmmpStatus(XmppStatus status)
    {
        switch (status)
        {
            case XmppStatus.Online:
                return Show.chat;
            case XmppStatus.Playing:
                return Show.dnd;
            default:
                return Show.NONE;
        }
    }

    private void xmppClient_OnRosterStart(object sender, Matrix.EventArgs e)
    {
        AddToQueue(new XmppEvent(XmppEventType.rosterStart));
    }

    private void xmppClient_OnRosterEnd(object sender, Matrix.EventArgs e)
    {
        AddToQueue(new XmppEvent(XmppEventType.rosterEnd));
    }

    /// <summary>
    /// Sorts each roster item by subscription and ask. from with no ask means they follow us but we
    /// do not follow them, so we subscribe back. none with a pending ask is an outgoing invite,
    /// while none with no ask, or remove, drops the user. Pending from or to, or both, make a
    /// contact, and to with no ask goes to AutoAcceptList.
    /// </summary>
    private void xmppClient_OnRosterItem(object sender, RosterEventArgs e)
    {
        string username = e.RosterItem.Jid.User.ToLowerMemOpti();
        if (e.RosterItem.Subscription == Subscription.from && e.RosterItem.Ask == Ask.NONE)
        {
            // When IsLower reports false the JID is subscribed to directly; otherwise the name is
            // first resolved through UserService.GetUsernameByLogin on a service task, and the
            // callback subscribes to the result.
            if (e.RosterItem.Jid.User.IsLower() == false)
            {
                this.presenceManager.Subscribe(e.RosterItem.Jid);
            }
            else
            {
                var task = new AsyncTask();
                task.TaskMethod = () => {
                    return PersistentSingleton<ServiceManager>.instance.UserService.GetUsernameByLogin(e.RosterItem.Jid.User);
                };
                task.Callback = GetUsernameByLoginCallbackForMutualInvite;
                PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
            }
        }

        string usernameLower = e.RosterItem.Jid.User.ToLowerMemOpti();

        if (e.RosterItem.Subscription == Subscription.none)
        {
            if (e.RosterItem.Ask == Ask.subscribe)
            {
                var evet = new XmppEvent(XmppEventType.invite, new XmppContact(e.RosterItem.Jid.User));
                AddToQueue(evet);
            }
            else if (e.RosterItem.Ask == Ask.NONE)
            {
                var evet = new XmppEvent(XmppEventType.remove, new XmppContact(e.RosterItem.Jid.User));
                // username and usernameLower hold the same lowercased name, so either one matches
                // AutoAcceptList keys.
                AutoAcceptList.Remove(username);
                AddToQueue(evet);
            }
        }

        if (e.RosterItem.Subscription == Subscription.remove)
        {
            var evet = new XmppEvent(XmppEventType.remove, new XmppContact(e.RosterItem.Jid.User));
            AutoAcceptList.Remove(username);
            AddToQueue(evet);
        }

        // && binds tighter than ||, so this reads: (from with ask subscribe) or (to with ask
        // subscribe) or both.
        if (e.RosterItem.Subscription == Subscription.from && e.RosterItem.Ask == Ask.subscribe ||
                e.RosterItem.Subscription == Subscription.to && e.RosterItem.Ask == Ask.subscribe ||
                e.RosterItem.Subscription == Subscription.both)
        {
            var contact = new XmppContact(e.RosterItem.Jid.User);
            XmppContact localContact;
            // Presence gathered while the user sat in AutoAcceptList carries over to the new
            // contact, which then leaves that list.
            if (AutoAcceptList.TryGetValue(username, out localContact))
            {
                contact.Status = localContact.Status;
                AutoAcceptList.Remove(username);
            }

            var evet = new XmppEvent(XmppEventType.onRosterItem, contact);
            AddToQueue(evet);
        }
        else if (e.RosterItem.Subscription == Subscription.to && e.RosterItem.Ask == Ask.NONE)
        {
            if (!AutoAcceptList.ContainsKey(usernameLower))
            {
                AutoAcceptList.Add(usernameLower, new XmppContact(e.RosterItem.Jid.User));
            }
        }
    }

    /// <summary>
    /// Handles an incoming friend request. Users in AutoAcceptList are approved straight away, with
    /// no event. Otherwise, when IsLower is true, the name is first resolved through the user
    /// service; when it is false, the request is queued as an onSubscribe event under the name as
    /// sent.
    /// </summary>
    private void presenceManager_OnSubscribe(object sender, PresenceEventArgs e)
    {
        

        string user = e.Presence.From.User;

        string userLower = user.ToLowerMemOpti();

        if (AutoAcceptList.ContainsKey(userLower))
        {
            this.presenceManager.ApproveSubscriptionRequest(e.Presence.From);
            return;
        }
        if (user.IsLower())
        {
            var task = new AsyncTask();
            task.TaskMethod = () =>
            {
                return PersistentSingleton<ServiceManager>.instance.UserService.GetUsernameByLogin(user);
            };
            task.Callback = GetUsernameByLoginCallback;
            PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(task);
        }
        else
        {
            var evet = new XmppEvent(XmppEventType.onSubscribe, new XmppContact(user));
            AddToQueue(evet);
        }
    }

    /// <summary>
    /// A null result drops the request. Otherwise the roster is updated for the resolved name, and
    /// the request is queued under that name.
    /// </summary>
    private void GetUsernameByLoginCallback(object o, AsyncTask task)
    {
        if (o == null) return;
        var login = (string)o;

        rosterManager.Update(login + "@" + server);

        var evet = new XmppEvent(XmppEventType.onSubscribe, new XmppContact(login));
        AddToQueue(evet);
    }

    /// <summary>
    /// Subscribes back to the resolved name so the mutual subscription is completed; a null result
    /// does nothing.
    /// </summary>
    private void GetUsernameByLoginCallbackForMutualInvite(object o, AsyncTask task)
    {        
        if (o == null) return;
        var login = (string)o;

        string XmppIdLogin = login + "@" + server;
        rosterManager.Update(XmppIdLogin);
        presenceManager.Subscribe(XmppIdLogin);
    }

    /// <summary>
    /// Fills the registration form with the same name and derived password that the login uses, so
    /// the next login can succeed.
    /// </summary>
    private void xmppClient_OnRegisterInformation(object sender, RegisterEventArgs e)
    {
        e.Register.Username = xmppClient.Username;
        e.Register.Password = xmppClient.Password;
    }

    private void xmppClient_OnRegisterError(object sender, IqEventArgs e)
    {
        if (e.Iq != null && e.Iq.Error != null)
        {
            // A conflict means the account already exists, so the login failure came from the
            // password and not from a missing account.
            if (e.Iq.Error.ToString().Contains("conflict", StringComparison.OrdinalIgnoreCase))
            {
                Debug.LogError("user exists, check password" + e.Iq.Error);
            }
            else
            {
                Debug.LogError("register error " + e.Iq.Error);
            }
        }
    }

    private void xmppClient_OnRegister(object sender, Matrix.EventArgs e)
    {
        Debug.Log("Succesfull register ");
        registered = true;
    }

    /// <summary>
    /// Static; it only logs the IQ state.
    /// </summary>
    private static void XmppClientOnOnBindError(object sender, IqEventArgs iqEventArgs)
    {
        DebugManager.LogError(iqEventArgs.State.ToString());
    }

    /// <summary>
    /// Static, so it reaches the component through the singleton instance. It marks the client
    /// disconnected for the Worker, and the higher failure count makes the next reconnect wait
    /// longer.
    /// </summary>
    private static void XmppClientOnOnError(object sender, ExceptionEventArgs exceptionEventArgs)
    {
        instance.connectionStatus = XmppConnectionStatus.notConnected;
        instance.connectionFails++;

        Debug.LogError("[XMPP] " + exceptionEventArgs.Exception.Message);
        Debug.LogError("[XMPP] " + exceptionEventArgs.Exception.StackTrace);
        if (exceptionEventArgs.Exception.InnerException != null)
        {
            Debug.LogError(exceptionEventArgs.Exception.InnerException.Message + exceptionEventArgs.Exception.InnerException.StackTrace);
        }
    }




    /// <summary>
    /// The status the player wants. SetStatus sends it on change, and ConnectionWorker uses it as
    /// the starting presence of every new connection.
    /// </summary>
    private XmppStatus _currentStatus = XmppStatus.Online;
    /// <summary>
    /// Names picked for the next game invite; duplicates are kept out by AddFriendInvitationToGame.
    /// </summary>
    private List<string> _friendsInvitedToGame = new List<string>();

    private Rect windowRect = new Rect(50, 50, 400, 400);
    private string input = string.Empty;
    private enum State
    {
        contacts,
        chat,
        accept,
        invite,
        lobby,
        gameInvitation
    }

    private void OnGUI()
    {

        if (_debugGUI)
        {
            if (xmppClient == null)
            {
                return;
            }

            // Screen.dpi is 0 when unknown, giving a scale of 1; otherwise the scale is relative
            // to 160 dpi, so 320 dpi draws at 2x.
            float dpiScale = (Math.Abs(Screen.dpi) < 1) ? 1f : Screen.dpi / 160f;
            GUI.matrix *= Matrix4x4.Scale(Vector3.one * dpiScale);

            windowRect = GUILayout.Window(0, windowRect, DoMyWindow, userName + "  " + xmppClient.Status + "  " + connectionStatus);
        }
    }

    
    /// <summary>
    /// Hooks matchmaking and play-menu events once, the first time the contacts page is drawn.
    /// </summary>
    private void InitMatchmakingWithFriends()
    {
        if (eventsRegistered)
        {
            return;
        }

        matchmakingWithFriends.onLobbyCancel += onCancelLobby;
        matchmakingWithFriends.onInvitationReceived += onInvitation;

        UIPlayMenu.instance.onMatchmakingEnter += onCancelLobby;

        eventsRegistered = true;
    }

    private void onCancelLobby()
    {
        currenState = State.contacts;
    }

    private void onCancelLobby(string byPlayer)
    {
        currenState = State.contacts;
    }

    private void onInvitation(string user)
    {
        currenState = State.gameInvitation;
        curretFriend = user;
    }

    private State currenState = State.contacts;

    private string curretFriend = "";

    private Vector3 scroll;

    private bool[] selected;

    /// <summary>
    /// Draws four columns (name, status or last activity, remove button, select toggle) from one
    /// snapshot so the rows line up. The copy also keeps DeleteFriend from changing the collection
    /// being looped over. selected must have one slot per contact, which DoMyWindow ensures first.
    /// </summary>
    private void RenderFriends()
    {
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();

        var localContacts = Contacts.Values.ToList();
        foreach (var contact in localContacts)
        {
            GUILayout.Label(contact.Name);
        }

        GUILayout.EndVertical();
        GUILayout.BeginVertical();

        foreach (XmppContact contact in localContacts)
        {
            if (contact.Status == XmppStatus.Offline)
            {
                GUILayout.Label(contact.LastActivityString);
            }
            else
            {
                GUILayout.Label(contact.Status.ToString());
            }
        }

        GUILayout.EndVertical();
        GUILayout.BeginVertical();

        foreach (var contact in localContacts)
        {
            if (GUILayout.Button("Remove"))
            {
                DeleteFriend(contact.Name);
            }
        }

        GUILayout.EndVertical();

        GUILayout.BeginVertical();

        int i = 0;
        foreach (var contact in localContacts)
        {
            // The left-hand index is evaluated before i++ runs, so each toggle reads and writes
            // the same slot: the first pass uses slot 0 and then i becomes 1.
            selected[i] = GUILayout.Toggle(selected[i++], string.Empty);
        }

        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Sends a friend request, ignoring self-invites and calls made while disconnected. If that
    /// user has already asked us, their request is accepted instead, which completes the friendship
    /// without sending a new request.
    /// </summary>
    public void Invite(string user)
    {
        
        if (!IsConnected) return;

        if (user.Equals(userName, StringComparison.OrdinalIgnoreCase)) return;

        XmppContact contact;
        
        if (invitations.TryGetValue(user.ToLowerMemOpti(), out contact))
        {
            AcceptInvitation(contact);
            return;
        }

        Jid jid = user + "@" + server;

        presenceManager.Subscribe(jid);
    }


    /// <summary>
    /// There is no connection check here; the receiver is a bare name, and the server domain is
    /// appended to it.
    /// </summary>
    public void SendMessage(string receiver, string message)
    {

        Matrix.Xmpp.Client.Message m = new Matrix.Xmpp.Client.Message();
        m.To = receiver + "@" + server;
        m.Body = message;
        xmppClient.Send(m);
    }

    public void RejectInvitation(XmppContact contact)
    {
        if (!IsConnected) return;

        // Denies on the server, then drops the request locally and tells listeners.
        presenceManager.DenySubscriptionRequest(contact.JID);
        invitations.Remove(contact.Name);
        CallEvent(OnXmppBecomeFriendInvitationRemove,contact);
    }

    /// <summary>
    /// Asks the server to drop the roster entry and removes the contact locally at once. The remove
    /// event that follows finds nothing, so OnRemoveContact is not raised a second time.
    /// </summary>
    public void DeleteFriend(string username)
    {

        if (!IsConnected) return;

        Jid jid = username + "@" + server;

        rosterManager.Remove(jid);
        string usernameLower = username.ToLowerMemOpti();

        XmppContact c;
        if (Contacts.TryGetValue(usernameLower, out c))
        {
            Contacts.Remove(usernameLower);
            CallEvent(OnRemoveContact,c);
        }
    }

    public void AcceptInvitation(XmppContact contact)
    {
        if (!IsConnected) return;

        // Approves on the server, then drops the request locally and tells listeners.
        presenceManager.ApproveSubscriptionRequest(contact.JID);
        invitations.Remove(contact.Name);
        CallEvent(OnXmppBecomeFriendInvitationRemove, contact);
    }

    public Dictionary<string, XmppContact> Invitations
    {
        get
        {
            // Returns the live dictionary, with its case-insensitive keys.
            return invitations;
        }
    }

    private EventHandler<Matrix.Xmpp.Client.PresenceEventArgs> presenceUnavailableDelegate;
    private EventHandler<Matrix.Xmpp.Client.PresenceEventArgs> presenceDelagate;
    private bool eventsRegistered;
    #region IMessageClient

    /// <summary>
    /// Presence is sent only while connected and only when the status changes, but the value is
    /// always remembered. Example: picking Playing while disconnected sends nothing, yet the next
    /// connection starts with dnd.
    /// </summary>
    public void SetStatus( XmppStatus status)
    {
        if (xmppClient != null && status != _currentStatus)
        {
            if (IsConnected)
            {
                xmppClient.SendPresence(TranslateToXmmpStatus(status));
            }
        }
        _currentStatus = status;
    }
    #endregion

    public void AddFriendInvitationToGame(string username)
    {
        if (_friendsInvitedToGame.Contains(username))
        {
            return;
        }

        _friendsInvitedToGame.Add(username);
    }

    public void RemoveFriendInvitationFromGame(string username)
    {
        _friendsInvitedToGame.Remove(username);
    }

    /// <summary>
    /// Detaches the handlers that ConnectionWorker attached and closes the client. Setting
    /// notConnected means a running Worker will reconnect on its next tick.
    /// </summary>
    public void Close()
    {
        if (xmppClient != null)
        {
            xmppClient.OnRegisterInformation -= xmppClient_OnRegisterInformation;
            xmppClient.OnRegisterError -= xmppClient_OnRegisterError;
            xmppClient.OnRegister -= xmppClient_OnRegister;
            xmppClient.OnAuthError -= xmppClient_OnAuthError;
            xmppClient.OnBindError -= XmppClientOnOnBindError;
            xmppClient.OnError -= XmppClientOnOnError;
            xmppClient.OnMessage -= xmppClient_OnMessage;
            xmppClient.OnIq -= XmppClientOnOnIq;
            presenceManager.OnSubscribe -= presenceManager_OnSubscribe;
            presenceManager.OnUnavailablePresence -= presenceUnavailableDelegate;
            xmppClient.OnRosterStart -= xmppClient_OnRosterStart;
            xmppClient.OnRosterEnd -= xmppClient_OnRosterEnd;
            xmppClient.OnRosterItem -= xmppClient_OnRosterItem;
            xmppClient.OnPresence -= presenceDelagate;

            xmppClient.OnClose -= XmppClientOnOnClose;
            xmppClient.OnLogin -= XmppClientOnOnLogin;
            connectionStatus = XmppConnectionStatus.notConnected;
            xmppClient.Close();
        }
    }




    /// <summary>
    /// Clears the local picks and, if matchmaking exists, resets it as well.
    /// </summary>
    internal void ClearInvitedFriends()
    {
        _friendsInvitedToGame.Clear();

        if (matchmakingWithFriends != null)
        {
            matchmakingWithFriends.ResetAll(true);
        }
    }

    /// <summary>
    /// Full reset. The Worker is stopped first so it cannot reconnect the old session during
    /// teardown. All local lists and flags are then cleared, and Start runs again, either
    /// initializing at once or waiting for the player name. OnReconnect is raised last.
    /// </summary>
    public void Clear()
    {
        if (workerRoutine != null)
        {
            StopCoroutine(workerRoutine);
        }
        
        
        Close();
        invitations.Clear();
        Contacts.Clear();
        ContactsInvited.Clear();
        ConnectedOnce = false;
        
        allContactsEventFired = false;
        _currentStatus = XmppStatus.Online;
        _friendsInvitedToGame.Clear();
        AutoAcceptList.Clear();
     

        Start();

        CallEvent(OnReconnect);
    }

    /// <summary>
    /// Draws the debug window for the current page. Buttons switch currenState, and the matchmaking
    /// handlers hooked in InitMatchmakingWithFriends switch it as well.
    /// </summary>
    private void DoMyWindow(int windowID)
    {
        switch (currenState)
        {
            case State.contacts:
                
                InitMatchmakingWithFriends();
                
                // Keeps one toggle slot per contact; Array.Resize keeps existing values up to the
                // new length.
                if (selected == null)
                {
                    selected = new bool[Contacts.Count];
                }
                else
                {
                    if (Contacts.Count != selected.Length)
                    {
                        Array.Resize(ref selected, Contacts.Count);
                    }
                }

                RenderFriends();

                if (GUILayout.Button("Invitations " + invitations.Count))
                {
                    currenState = State.accept;
                }

                if (GUILayout.Button("Add Friend "))
                {
                    currenState = State.invite;
                }

                if (GUILayout.Button("Close"))
                {
                    this.enabled = false;
                }

                GUILayout.BeginHorizontal();

                if (GUILayout.Button("Set Status To Playing"))
                {
                    SetStatus( XmppStatus.Playing);
                }

                if (GUILayout.Button("Set Status To Not Playing"))
                {
                    SetStatus( XmppStatus.Online);
                }

                GUILayout.EndHorizontal();

                if (GUILayout.Button("Invite Selected"))
                {
                    var selectedContacts = new List<string>();
                    int i = 0;
                    // Walks Contacts in dictionary order, matching the Values order that
                    // RenderFriends used for the toggles.
                    foreach (var contact in Contacts)
                    {
                        if (selected[i])
                        {
                            selectedContacts.Add(contact.Value.Name);
                        }
                        i++;
                    }
                    // The debug invite uses a fixed map name and PVP mode.
                    matchmakingWithFriends.Invite(selectedContacts, "3x3_arena_pvp_cp_10", _GUI._Daikon.Menu.Play.MatchmakingMode.PVP);
                    currenState = State.lobby;
                }

                break;
            case State.chat:
      
                scroll = GUILayout.BeginScrollView(scroll);

                GUILayout.Label("chat is disabled");
                GUILayout.EndScrollView();

                GUI.SetNextControlName("textarea");

                this.input = GUILayout.TextField(input);

                GUI.FocusControl("textarea");

                if (GUILayout.Button("Send to " + curretFriend))
                {
                    SendMessage(curretFriend, input);
                    input = string.Empty;
                }

                if (GUILayout.Button("Back"))
                {
                    currenState = State.contacts;
                    input = string.Empty;
                }

                break;
            case State.invite:
                GUI.SetNextControlName("textfield");

                this.input = GUILayout.TextField(input);

                GUI.FocusControl("textfield");

                if (GUILayout.Button("Invite "))
                {
                    Invite(input);
                    input = string.Empty;
                }
                if (GUILayout.Button("Back"))
                {
                    currenState = State.contacts;
                    input = string.Empty;
                }
                break;
            case State.accept:
                foreach (var contact in invitations.Values.ToList())
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(contact.Name);
                    if (GUILayout.Button("Approve"))
                    {
                        AcceptInvitation(contact);
                    }
                    if (GUILayout.Button("Deny"))
                    {
                        RejectInvitation(contact);
                    }
                    GUILayout.EndHorizontal();
                }
                if (GUILayout.Button("Back"))
                {
                    currenState = State.contacts;
                }
                break;
            case State.lobby:
                foreach (var invite in matchmakingWithFriends.CurrentInvites)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(invite.Name);
              
                    GUILayout.Label(invite.State.ToString());
                    GUILayout.EndHorizontal();
                }
                break;
            case State.gameInvitation:
                GUILayout.Label("You received invitation to game from " + curretFriend);
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Accept"))
                {
                    matchmakingWithFriends.AnswerToCurrentInvite(true);
                    currenState = State.lobby;
                }
              
                if (GUILayout.Button("Reject"))
                {
                    matchmakingWithFriends.AnswerToCurrentInvite(false);
                    currenState = State.contacts;
                }
                GUILayout.EndHorizontal();
                break;
        }

        GUI.DragWindow();
    }

    /// <summary>
    /// Drops the player-name and game-state subscriptions and closes the connection before the base
    /// cleanup runs.
    /// </summary>
    protected override void OnDestroy()
    {
        PlayerAccount.OnPlayerNameSet -= OnPlayerNameSet;
        if (PersistentSingleton<GameStateManager>.instance != null)
        {
            PersistentSingleton<GameStateManager>.instance.onStateChanged -= PlayerGameStatusChange;
        }
        
        Close();
        base.OnDestroy();
    }
}
