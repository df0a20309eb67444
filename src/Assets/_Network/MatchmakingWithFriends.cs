/*
 * Runs a party invite among friends over a message client, then hands the party to quick-game
 * matchmaking. An inviter sends an Invitation to each friend, and each friend answers with an
 * InvitationAnswer that the inviter relays to the other members. Once every member is Accepted,
 * the inviter requests a room and sends the game id and server to each invitee as a TokenMsg,
 * which invitees use to join the party. Every message is the system marker, the datagram's class
 * name and its JSON, so class names act as type tags. Message handlers share state with a 500 ms
 * thread-pool timer that cancels the lobby when a wait runs too long; a non-null currentId marks a
 * flow in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Manager;
using Assets._Network;
using Assets._Network.Photon;
using Galmetec.ServerEngine.Client.Threading;
using Logging;
using MatchmakingClient;
using Pathfinding.Serialization.JsonFx;
using QuickgameData;
using UnityEngine;

namespace Assets._Network
{
    public class MatchmakingWithFriends : IDisposable
    {
        /// <summary>
        /// The inviter's wait (lastInviteTime) and an invitee's wait to accept
        /// (lastInviteAcceptTime) both time out after 30 s.
        /// </summary>
        private const float inviteTimeoutInMs = 30000;
        /// <summary>
        /// Limit on waiting for the room token once everyone has accepted: 15 s.
        /// </summary>
        private const float waitingForTokenLimitInMs = 15000;

        /// <summary>
        /// Prefix on every matchmaking message; ParseMsg reads the type name starting right after
        /// its 13 characters.
        /// </summary>
        private const string systemToken = "<matchmaking>";

        public event Action<string> onInvitationReceived;
        public event Action<string> onInvitationAccept;
        /// <summary>
        /// Raised after a timeout, a rejection or a failed room request; it carries the rejecting
        /// member's name on rejection and null on a failed request.
        /// </summary>
        public event Action<string> onLobbyCancel;

        private IMessageClient messageClient;
        /// <summary>
        /// Own name, lowercased once; answers carry it as From, and member lookups compare against
        /// it.
        /// </summary>
        string myLowerCaseName;

        /// <summary>
        /// Each stopwatch is null while its wait is inactive; TimoutCheck reads them on the timer's
        /// thread.
        /// </summary>
        volatile System.Diagnostics.Stopwatch lastInviteTime;
        volatile System.Diagnostics.Stopwatch lastInviteAcceptTime;
        volatile System.Diagnostics.Stopwatch lastWaitingForToken;

        /// <summary>
        /// Id of the invitation in progress; while it is non-null, new invites are blocked, and
        /// only answers and tokens carrying it are accepted.
        /// </summary>
        volatile string currentId;
        readonly int systemTokenLength;

        public static MatchmakingWithFriends Instance {get; private set;}

        /// <summary>
        /// Holds the last invitation sent or taken up; ResetAll leaves it in place, so Mode and
        /// Invited remain readable after the token step.
        /// </summary>
        Invitation CurrentInvitation;
        /// <summary>
        /// Party list: the inviter first, marked Accepted, then each invited name.
        /// </summary>
        public List<MatchmakingFriend> CurrentInvites;
        

        /// <summary>
        /// True only on the side that sent the invitation; it decides who relays answers and who
        /// requests the room.
        /// </summary>
        bool amICurrentInviter;

        /// <summary>
        /// Fires TimoutCheck every 500 ms, the first time after 500 ms.
        /// </summary>
        System.Threading.Timer timeoutTimer;

        /// <summary>
        /// Creates an instance with only an empty invite list: no message client, no subscription
        /// and no timer.
        /// </summary>
        public MatchmakingWithFriends()
        {
            CurrentInvites = new List<MatchmakingFriend>();
        }

        /// <summary>
        /// Setup used by Create: subscribes to incoming messages and starts the timeout timer, so
        /// messageClient and its UserName must be non-null.
        /// </summary>
        private MatchmakingWithFriends(IMessageClient messageClient)
        {
            this.messageClient = messageClient;
            this.messageClient.OnMessageReceived += messageClient_OnMessageReceived;
            systemTokenLength = systemToken.Length;

            myLowerCaseName = messageClient.UserName.ToLower();
            CurrentInvites = new List<MatchmakingFriend>();

            timeoutTimer = new System.Threading.Timer(TimoutCheck, null, new TimeSpan(0,0,0,0,500), new TimeSpan(0, 0, 0, 0, 500));
        }

        /// <summary>
        /// True whenever the party list has entries; once an invite is built, the list holds at
        /// least the inviter.
        /// </summary>
        public bool HasFriendsInParty
        {
            get {return (CurrentInvites.Count > 0);}
        }

        /// <summary>
        /// need singleton for events sake
        /// </summary>
        public static MatchmakingWithFriends Create(IMessageClient messageClient)
        {
            // A second Create before Dispose keeps the existing instance and ignores the client
            // passed in.
            if (Instance == null)
            {
                Instance = new MatchmakingWithFriends(messageClient);
            }
            else
            {
                Debug.LogError("trying create new instance without disposing old");
            }
            return Instance;
        }

        /// <summary>
        /// Checked both before sending an invite and when one arrives.
        /// </summary>
        public bool CanInviteOrBeInvited
        {
            get
            { 
                if (GameStateManager.Current.Type != GameStateType.MainMenu) return false;//must be in mainmenu
                if (currentId != null) return false; //must not have processing id
                return true;
            }
        }

        /// <summary>
        /// Send invites to all friends in list.
        /// </summary>
        /// <param name="friends">List of my community members</param>
        public bool Invite(List<string> friends, string mapName, global::_GUI._Daikon.Menu.Play.MatchmakingMode roomTag)
        {
            // Returns false outside the main menu or while another invitation is pending.
            if (!CanInviteOrBeInvited) return false;


                // The id is the current UTC ticks, '@' and the own user name, e.g. ticks 1000 give
                // '1000@' followed by the name.
                CurrentInvitation = new Invitation() { Id = GenerateId(), Invited = friends.ToArray(), Inviter = messageClient.UserName, map  = mapName,Mode = roomTag};
            amICurrentInviter = true;

            // Once currentId is set, CanInviteOrBeInvited stays false until a reset.
            currentId = CurrentInvitation.Id;

            foreach (string friend in friends)
            {
                // Each friend receives the full Invited list, so invitees build the same party
                // list.
                Send(friend, CurrentInvitation);
            }

            // Starts the 30 s inviter timeout that TimoutCheck watches.
            lastInviteTime = new System.Diagnostics.Stopwatch();
            lastInviteTime.Start();

            GenerateInvitesFromInvitation(CurrentInvitation);

            return true;
        }

        /// <summary>
        /// Sends this side's answer to the inviter, tagged with the pending id and the own
        /// lowercase name, which the inviter matches against lowercased list entries.
        /// </summary>
        public void AnswerToCurrentInvite(bool accept)
        {
            var answer = new InvitationAnswer() { Answer = accept, Id = currentId, From = myLowerCaseName };
            Send(CurrentInvitation.Inviter, answer);
            if (accept)
            {
                // Marks the own entry locally, because the inviter relays an answer only to
                // members other than its author.
                var my = FindFriendOnList(myLowerCaseName);
                if(my!=null)my.State = MatchmakingInviteState.Accepted;
            }
            else
            {
                ResetAll(); //when rejecting invite there is nothing to wait for, so zero all counters
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every 500 ms; while an invitation is pending, any active
        /// stopwatch past its limit triggers a cancel.
        /// </summary>
        void TimoutCheck(object data)
        {
            if (currentId != null)
            {
                // Example: an acceptance wait at 30,001 ms passes the 30,000 ms limit and
                // triggers; a token wait triggers past 15,000 ms.
                if (lastInviteAcceptTime != null && lastInviteAcceptTime.ElapsedMilliseconds > inviteTimeoutInMs 
                    || lastInviteTime != null && lastInviteTime.ElapsedMilliseconds > inviteTimeoutInMs
                    || lastWaitingForToken != null && lastWaitingForToken.ElapsedMilliseconds > waitingForTokenLimitInMs)
                {

                    // The cancel is not done on this thread: an AsyncTask with a no-op TaskMethod
                    // is queued with the service callback manager, and CancelLobbyFromUnityThread
                    // runs as its callback.
                    PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(
                            new AsyncTask() { TaskMethod = () => { return null; }, Callback = CancelLobbyFromUnityThread }
                        );

                    // Clears the invite stopwatches so they do not queue the cancel again on later
                    // ticks.
                    lastInviteTime = lastInviteAcceptTime = null;
                }
            }
        }

        /// <summary>
        /// Acts only if an invitation is still pending, so a cancel queued after a reset does
        /// nothing; listeners get o as a string, or null when it is not one.
        /// </summary>
        void CancelLobbyFromUnityThread(object o, AsyncTask task)
        {
            if (currentId != null)
            {
                ResetAll();

                if (onLobbyCancel != null)
                    onLobbyCancel(o==null ? null : (o as string));
            }
        }

        void messageClient_OnMessageReceived(string user, string msg)
        {
            ParseMsg(user, msg);
        }

        string GenerateId()
        {
            return DateTime.UtcNow.Ticks.ToString() + "@" + messageClient.UserName;
        }

        /// <summary>
        /// Ends the current flow by stopping every timeout and clearing currentId and the inviter
        /// flag; with withInvites false the party list survives, and CurrentInvitation is never
        /// cleared here.
        /// </summary>
        public void ResetAll(bool withInvites = true)
        {
            lastInviteAcceptTime = null;
            lastInviteTime = null;
            lastWaitingForToken = null;
            currentId = null;
            amICurrentInviter = false;
            if (withInvites && CurrentInvites != null)
                CurrentInvites.Clear();
        }

        // start matchmaking
       private void GetTokenFromMacthmakingAndSendItToUser()
        {
            // The player goes first with full player data; invitees are added by name only.
            var player = PlayerManager.GetPlayerData();
            var players = new List<PlayerData>() {player};
            players.AddRange(CurrentInvitation.Invited.Select(p => new PlayerData(){Name = p}));
            // The handler is attached before the request and detaches itself when it runs, so it
            // answers only this request.
            QuickGameClient.Instance.OnRequestReturn += QuickGameClient_OnRequestReturn;
            // COOP mode maps to RoomTag.PVPCoop; every other mode maps to RoomTag.PVP.
            MatchmakingClient.QuickGameClient.Instance.RequestRoom(player, players, CurrentInvitation.map, (CurrentInvitation.Mode== global::_GUI._Daikon.Menu.Play.MatchmakingMode.COOP)?RoomTag.PVPCoop : RoomTag.PVP, null);
        }

        /// <summary>
        /// Inviter-side result of the room request; on success each invitee receives the game id
        /// and server address.
        /// </summary>
        void QuickGameClient_OnRequestReturn(QuickgameOperationCodes operation, QuickgameStatus code, string gameid, string serverAddress)
        {
            if (code == QuickgameStatus.Success)
            {
                // Built before ResetAll, which clears currentId.
                var token = new TokenMsg() { Id = currentId, Token = gameid, Server = serverAddress };

                foreach (string player in CurrentInvitation.Invited)
                {
                    Send(player, token);
                }

                // Keeps the party list; CurrentInvitation still supplies the mode for the
                // matchmaking screen.
                ResetAll(false);
                global::_GUI._Daikon.Menu.Play.UIPlayMenu.instance.EnterMatchmaking(CurrentInvitation.Mode);
            }
            else
            {
                // On failure, listeners get a null reason, and the whole flow, party list
                // included, is reset.
                if (onLobbyCancel != null)
                    onLobbyCancel(null);

                ResetAll();

                Debug.LogError("Receiving gameID from matchmaking FAILED");
            }

            QuickGameClient.Instance.OnRequestReturn -= QuickGameClient_OnRequestReturn;
        }

        /// <summary>
        /// Wire format: systemToken, the runtime class name, then the JSON, e.g.
        /// '&lt;matchmaking&gt;TokenMsg{...}'; ParseMsg relies on the first '{' opening the JSON.
        /// </summary>
        void Send(string user, object obj)
        {
            string data = JsonWriter.Serialize(obj);

            string msg = systemToken + obj.GetType().Name + data;

            messageClient.SendMessage(user, msg);
        }

        /// <summary>
        /// Splits a message at its first '{': the text between the marker and that brace is the
        /// type name, and the rest is JSON; type names not in the switch are ignored.
        /// </summary>
        void ParseMsg(string from, string msg)
        {
            if (msg.Contains(systemToken))
            {
                // Example: '<matchmaking>InvitationAnswer{...}' has '{' at 29, so the type name is
                // Substring(13, 16).
                int index = msg.IndexOf('{');
                string typeName = msg.Substring(systemTokenLength, index - systemTokenLength);
                string json = msg.Substring(index);

                switch (typeName)
                {
                    case "Invitation":
                        InvitaionReceived(JsonReader.Deserialize<Invitation>(json));
                        break;
                    case "InvitationAnswer":
                        InvitaionAnswerReceived(JsonReader.Deserialize<InvitationAnswer>(json));
                        break;
                    case "TokenMsg":
                        var token = JsonReader.Deserialize<TokenMsg>(json);
                        // A token is acted on only when it matches the pending invitation and
                        // comes from its inviter.
                        if (IsTokenFromCurrentInviter(from, token))
                        {
                            TokenReceived(token);
                        }
                        else
                        {
                            Debug.LogError("token not matching current invitation, from: " + from);
                        }
                        break;
                }
            }
            else
            {
                Debug.LogError("message is out of system, from: " + from + "  msg: " + msg);
            }
        }

        private void InvitaionReceived(Invitation invitation)
        {
            // Taken when this side is free to be invited, or when it comes from the current
            // inviter (case-insensitive), so a renewed invite replaces the pending one.
            if (CanInviteOrBeInvited || CurrentInvitation != null && invitation.Inviter.ToLower()==CurrentInvitation.Inviter.ToLower())
            {
                CurrentInvitation = invitation;
                GenerateInvitesFromInvitation(invitation);
                currentId = invitation.Id;

                if (onInvitationReceived != null)
                    onInvitationReceived(invitation.Inviter);

                // Starts the 30 s window for this side to accept before TimoutCheck cancels.
                lastInviteAcceptTime = new System.Diagnostics.Stopwatch();
                lastInviteAcceptTime.Start();
            }
        }

        private void GenerateInvitesFromInvitation(Invitation invitation)
        {
            // inviter and invited friends
            CurrentInvites = new List<MatchmakingFriend>() { new MatchmakingFriend()
            {
                Name = invitation.Inviter, State = MatchmakingInviteState.Accepted
            } };
            // Invited entries keep the default MatchmakingInviteState until their answers arrive.
            CurrentInvites.AddRange(invitation.Invited.Select(s => new MatchmakingFriend() {Name = s}));
        }

        private void InvitaionAnswerReceived(InvitationAnswer invitationAnswer)
        {
            // Answers are handled only while an invitation is pending and only for its id.
            if (currentId == null)
            {
                Debug.LogError("not waiting for answer");
                return;
            }
            if (currentId != invitationAnswer.Id)
            {
                Debug.LogError("answer from wrong invite");
                return;
            }

            if(CurrentInvites==null)
            {
                Debug.LogError("CurrentInvites null");
                return;
            }
            bool allAccepted = true;
            MatchmakingFriend rejected= null;
            foreach (var invite in CurrentInvites)
            {
                // From arrives already lowercased by AnswerToCurrentInvite, so only the entry name
                // needs lowering.
                if (invite.Name.ToLower() == invitationAnswer.From)
                {
                    if (invitationAnswer.Answer)
                    {
                        invite.State = MatchmakingInviteState.Accepted;

                        if (onInvitationAccept != null)
                            onInvitationAccept(invite.Name);
                    }
                    else
                    {
                        invite.State = MatchmakingInviteState.Rejected;
                        rejected = invite;
                    }
                }
                else if (amICurrentInviter && invite.Name.ToLower() != myLowerCaseName)
                {
                    // The inviter relays each answer to every member except its author and itself,
                    // so invitees can track the whole party.
                    Send(invite.Name, invitationAnswer);
                }
                // Checked after the update above, so the answer just received counts.
                if (invite.State != MatchmakingInviteState.Accepted)
                {
                    allAccepted = false;
                }
            }

            if (rejected != null)
            {
                // A rejection cancels at once with the rejecting name as the reason, which also
                // clears the party list.
                CancelLobbyFromUnityThread(rejected.Name,null);
            }

            // Example: an inviter plus two friends; after both friends answer true, all three
            // entries are Accepted and this branch runs.
            if (allAccepted)
            {
                // Only the inviter asks matchmaking for a room; every side then stops the accept
                // timer and starts the 15 s token wait.
                if (amICurrentInviter)
                    GetTokenFromMacthmakingAndSendItToUser();

                lastInviteAcceptTime = null;
                lastWaitingForToken = new System.Diagnostics.Stopwatch();
                lastWaitingForToken.Start();
            }
        }

        private bool IsTokenFromCurrentInviter(string from, TokenMsg token)
        {
            // currentId is read once, so every comparison uses the same value even if it is reset
            // in the meantime.
            string id = currentId;
            return token != null && id != null && token.Id == id
                && CurrentInvitation != null && CurrentInvitation.Id == id && CurrentInvitation.Inviter != null
                && from != null && from.ToLower() == CurrentInvitation.Inviter.ToLower();
        }

        private void TokenReceived(TokenMsg token)
        {
            
            // Joins the inviter's party with the game id and server taken from the token.
            QuickGameClient.Instance.JoinParty(PlayerManager.GetPlayerData(), token.Token, token.Server, null);
            ResetAll(false);
            global::_GUI._Daikon.Menu.Play.UIPlayMenu.instance.EnterMatchmaking(CurrentInvitation.Mode);
        }

        /// <summary>
        /// Expects an already lowercased name; returns null when no entry matches.
        /// </summary>
        private MatchmakingFriend FindFriendOnList(string from)
        {
            return CurrentInvites.FirstOrDefault(friend => friend.Name.ToLower() == from);
        }

        /// <summary>
        /// Stops the timer and clears Instance, so Create can build a new instance.
        /// </summary>
        public void Dispose()
        {
            if(timeoutTimer!=null)
                timeoutTimer.Dispose();
            timeoutTimer = null;

            Instance = null;
        }

        #region Datagrams
        /// <summary>
        /// Datagrams are written and read by their public fields; their class names are the tags
        /// ParseMsg switches on, so renaming a class stops it from being received.
        /// </summary>
        class Invitation
        {
            public string Id;
            public string Inviter;
            public string[] Invited;
            public string map;
            public global::_GUI._Daikon.Menu.Play.MatchmakingMode Mode;

            public override string ToString()
            {
                // The id followed directly by the invited names joined with ';'.
                return Id+string.Join(";", Invited);
            }
        }

        class InvitationAnswer
        {
            public string Id;
            public string From;
            public bool Answer;
        }
        /// <summary>
        /// Token is the matchmaking game id, and Server is the address returned with it.
        /// </summary>
        class TokenMsg
        {
            public string Id;
            public string Token;
            public string Server;
        }
        #endregion
    }

	/// <summary>
	/// One party list entry; State keeps the enum's default value until it is set.
	/// </summary>
	public class MatchmakingFriend 
	{
	    public string Name { get; set; }
		public MatchmakingInviteState State;
	}
}
