/*
 * Drives the game's friends features end to end. One test runs the program in a host process of
 * its own through GameRun; the others run it in process through InProcessRun and log in with
 * LogInWith. They then play the XMPP server's side by pushing roster IQs, presences, last-activity
 * replies and chat messages built by Friend, Roster, Presence, LastActivity and Chat. Between
 * pushes a test plays UI commands and reads screen dumps. Afterwards it checks what the client
 * sent, through Presences, MessagesTo, OwnPresences and Field, and reads the game's global
 * XmppClient instance directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Matrix.Xml;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Roster;
using Xunit;
using Server = Matrix.Xmpp.Client.XmppClient;

namespace Game.Tests
{
    /// <summary>
    /// The friends jobs and their rules, from the program's start. The licence refuses every XMPP
    /// connection; behind that refusal the test plays the XMPP server through the MatriX stand-in's
    /// client.
    /// </summary>
    public class FriendsTests
    {
        /// <summary>
        /// Host commands that get through login for every test: wait, type the user name, confirm,
        /// take the veteran path in the tutorial, wait. LogInWith plays them first, and the typed
        /// name is the one the password test expects back as the XMPP username.
        /// </summary>
        static readonly string[] LogIn = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1" };

        [Fact]
        public void FromTheStartTheRefusedConnectionLeavesTheFriendsListsEmptyWithoutAnException()
        {
            // The host process has no one playing the server's side. The mini list is dumped once,
            // then the full friends menu after a 30-second wait, so any repeated connection
            // attempts can show in the output.
            string output = GameRun.Play(GameRun.After(LogIn, "click MiniFriendsMenu/ShowMiniFriendsButton", "wait 1", "screen",
                "click ShowFriendsMenuButton", "wait 30", "screen"));

            Assert.Contains("Error: [XMPP] MatriX: connection refused. The licence key is not valid.", output);
            Assert.Contains("MiniFriendsMenuContainer/NoFriendsAvilable dfLabel No friends online.", output);
            Assert.Contains("FriendsMenu/ContactsPanel/ContactsScrollPanel dfScrollPanel", output);
            Assert.DoesNotContain("FriendsActivityListPrefab(Clone)", output);
            // GameRun.Count counts occurrences that do not overlap. One to ten refusal lines over
            // the whole run are accepted: repeated attempts pass, but a tight loop of them would
            // not.
            Assert.InRange(GameRun.Count(output, "connection refused"), 1, 10);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheRosterFillsTheFriendsListsWithEachFriendsPresence()
        {
            // When Elsewhere answers true, the test returns without asserting anything. Every
            // in-process test opens with this guard.
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            // Besides logging in, LogInWith registers the named player with the backend.
            Server server = LogInWith(run, "Anna");
            // The first roster is an IQ result with three mutual (both) subscriptions. Presences
            // follow for only two of them, so the third friend never gets one.
            server.ServerSends(Roster(IqType.result, Friend("Anna", Subscription.both), Friend("Bruno", Subscription.both), Friend("Cora", Subscription.both)));
            server.ServerSends(Presence("Anna", Show.chat));
            server.ServerSends(Presence("Bruno", Show.dnd));
            run.Play("wait 1");
            // 7200 seconds of last activity is two hours, which the last check reads back as "2h".
            server.ServerSends(LastActivity("Cora", 7200));
            // The same run is dumped three times: the mini menu's default tab, its in-game tab,
            // then the full contact list after a 10-second wait.
            string online = run.Play("wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "wait 1", "screen");
            string inGame = run.Play("click TabStrip/InGameTab", "wait 1", "screen");
            string list = run.Play("click ShowFriendsMenuButton", "wait 10", "screen");

            // The count is 2 because only the chat and dnd friends count. Chat shows on the online
            // tab, dnd on the in-game tab, and the full list marks the three friends Online,
            // Playing and Offline. Names are lower case because Jid folds the user part.
            Assert.Contains("MiniFriendsMenu/FriendsCount dfLabel 2", online);
            Assert.Contains("OnlineFriendsScrollPanel/MiniFriendStatusPrefab(Clone)/FriendNameLabel dfLabel anna", online);
            Assert.Contains("InGameFriendsScrollPanel/MiniFriendStatusPrefab(Clone)/FriendNameLabel dfLabel bruno", inGame);
            Assert.DoesNotContain("cora", online + inGame);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel anna", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/StatusLabel dfLabel Online", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/Level dfLabel 1", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)#2/StatusLabel dfLabel Playing", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)#3/NameLabel dfLabel cora", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)#3/StatusLabel dfLabel Offline", list);
            // The friend is looked up by the capitalised name while the roster holds lower-cased
            // JIDs, so the test needs that lookup to find the entry.
            Assert.Equal("2h", global::XmppClient.instance.GetFriendFromList("Cora").LastActivityString);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void APlayerFoundByNameIsInvitedAndBecomesAFriendOnceTheyAccept()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            // The player to search for is registered with the backend, and the roster stays empty,
            // so the search hit starts with the add icon.
            Server server = LogInWith(run, "Bella");
            server.ServerSends(Roster(IqType.result));
            // The search text "Bel" is a prefix of the registered name. The hit shows the name
            // with its registered case, unlike roster rows.
            string found = run.Play("click MiniFriendsMenu/ShowMiniFriendsButton", "click ShowFriendsMenuButton", "wait 1", "click FriendsMenu/SearchFriendCategoryButton",
                "type SearchUsernameLabel Bel", "click SearchForFriend", "wait 1", "screen");
            string invited = run.Play("click InviteFriendScrollPanel/FriendSearchAcceptListPrefab(Clone)/InviteButton", "wait 1", "screen");
            // These are collected right after the invite click, before any roster push, so they
            // hold only the outgoing subscribe request.
            string[] subscribed = Presences(server, PresenceType.subscribe);
            // This replays the subscription handshake as a server would send it: a pending ask,
            // then 'to', then the other side's subscribe request, then 'both'. The client answers
            // the incoming request with subscribed, which is checked below.
            server.ServerSends(Roster(IqType.set, Friend("Bella", Subscription.none, Ask.subscribe)));
            server.ServerSends(Roster(IqType.set, Friend("Bella", Subscription.to)));
            server.ServerSends(Presence("Bella", Show.NONE, PresenceType.subscribe));
            server.ServerSends(Roster(IqType.set, Friend("Bella", Subscription.both)));
            string friends = run.Play("wait 1", "click FriendsMenu/ContactsCategoryButton", "wait 1", "screen");

            Assert.Contains("InviteFriendScrollPanel/FriendSearchAcceptListPrefab(Clone)/PlayerName dfLabel Bella", found);
            Assert.Contains("InviteFriendScrollPanel/FriendSearchAcceptListPrefab(Clone)/Level dfLabel 1", found);
            Assert.Contains("FriendSearchAcceptListPrefab(Clone)/AddFriendIcon", found);
            Assert.Contains("FriendSearchAcceptListPrefab(Clone)/PendingInvitationIcon", invited);
            // The subscribe went to the name as shown in the search results, capitalised. The
            // subscribed answer went to the lower-cased JID of the incoming presence.
            Assert.Equal(new[] { "Bella" }, subscribed);
            Assert.Equal(new[] { "bella" }, Presences(server, PresenceType.subscribed));
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel bella", friends);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void InvitationsReceivedShowInTheListAndAreAcceptedRejectedOrAnsweredByInvitingBack()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            // Three players are registered so that the later search for "Emi" finds the third
            // sender to invite back.
            Server server = LogInWith(run, "Emil", "Carl", "Dora");
            server.ServerSends(Roster(IqType.result));
            // The first sender asks twice, but the list must still hold one row per sender: three
            // rows and no fourth.
            foreach (string name in new[] { "Carl", "Carl", "Dora", "Emil" })
                server.ServerSends(Presence(name, Show.NONE, PresenceType.subscribe));
            string received = run.Play("wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "click ShowFriendsMenuButton", "wait 1",
                "click FriendsMenu/PendingInvitesCategoryButton", "wait 1", "screen");
            // Accept and Decline both click the first row. Once the first invitation is accepted,
            // the decline lands on the second sender, as the unsubscribed check shows. The third
            // invitation is answered by searching for its sender and inviting them back.
            run.Play("click PendingInvitationsScrollPanel/BecomeFriendInvitationListItemPrefab(Clone)/AcceptButton",
                "click PendingInvitationsScrollPanel/BecomeFriendInvitationListItemPrefab(Clone)/DeclineButton", "wait 1",
                "click FriendsMenu/SearchFriendCategoryButton", "type SearchUsernameLabel Emi", "click SearchForFriend", "wait 1",
                "click InviteFriendScrollPanel/FriendSearchAcceptListPrefab(Clone)/InviteButton", "wait 1");
            string answered = run.Play("click FriendsMenu/PendingInvitesCategoryButton", "wait 1", "screen");
            // After the acceptance the roster moves to 'from', then to 'from' with a pending ask.
            // That is the state after the client has also asked for the reverse subscription.
            server.ServerSends(Roster(IqType.set, Friend("Carl", Subscription.from)));
            server.ServerSends(Roster(IqType.set, Friend("Carl", Subscription.from, Ask.subscribe)));
            string friends = run.Play("wait 1", "click FriendsMenu/ContactsCategoryButton", "wait 1", "screen");

            Assert.Contains("MiniFriendsMenu/InvitationIcon", received);
            Assert.Contains("BecomeFriendInvitationListItemPrefab(Clone)/UsernameLabel dfLabel Carl", received);
            Assert.Contains("BecomeFriendInvitationListItemPrefab(Clone)#2/UsernameLabel dfLabel Dora", received);
            Assert.Contains("BecomeFriendInvitationListItemPrefab(Clone)#3/UsernameLabel dfLabel Emil", received);
            Assert.DoesNotContain("BecomeFriendInvitationListItemPrefab(Clone)#4", received);
            Assert.DoesNotContain("BecomeFriendInvitationListItemPrefab", answered);
            Assert.DoesNotContain("MiniFriendsMenu/InvitationIcon", answered);
            // Answers go to the JIDs of the incoming requests, hence lower case. Inviting back
            // produces a subscribed, not a new subscribe. The one subscribe, sent after accepting,
            // carries the capitalised name.
            Assert.Equal(new[] { "carl", "emil" }, Presences(server, PresenceType.subscribed));
            Assert.Equal(new[] { "dora" }, Presences(server, PresenceType.unsubscribed));
            Assert.Equal(new[] { "Carl" }, Presences(server, PresenceType.subscribe));
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel carl", friends);
            Assert.DoesNotContain("dora", friends);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void ADeletedFriendLeavesTheLists()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            Server server = LogInWith(run);
            server.ServerSends(Roster(IqType.result, Friend("Anna", Subscription.both), Friend("Bruno", Subscription.both)));
            server.ServerSends(Presence("Anna", Show.chat));
            string before = run.Play("wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "click ShowFriendsMenuButton", "wait 1", "screen");
            string asked = run.Play("click ContactsScrollPanel/FriendsActivityListPrefab(Clone)/RemoveFriendButton", "wait 1", "screen");
            // The later checks show that ButtonLeft is the button that confirms the removal in
            // this dialog.
            string after = run.Play("click Dialog/ButtonLeft", "wait 1", "screen");

            Assert.Contains("MiniFriendsMenu/FriendsCount dfLabel 1", before);
            Assert.Contains("Dialog/TextMessage dfLabel Do you want to remove your friend anna?", asked);
            // This reads the removal straight from the stanzas the client sent: IQ sets whose
            // query element is named query, their roster items with subscription remove, and the
            // user part of each JID. It must hold exactly one removal, for the friend named in the
            // dialog.
            Assert.Equal(new[] { "anna" }, server.Sent.OfType<Iq>().Where(iq => iq.Query != null && iq.Query.Name.LocalName == "query" && iq.Type == IqType.set)
                .SelectMany(iq => iq.Query.Elements().OfType<RosterItem>()).Where(item => item.Subscription == Subscription.remove).Select(item => item.Jid.User));
            Assert.DoesNotContain("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel anna", after);
            // With the only online friend removed, the count label disappears instead of reading
            // 0.
            Assert.DoesNotContain("MiniFriendsMenu/FriendsCount", after);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel bruno", after);
        }

        /// <summary>
        /// Opens the mini menu, selects the two online friends one after the other, starts the game
        /// and dumps the screen. The asserts expect the party rows in the same order as the
        /// selection.
        /// </summary>
        static readonly string[] InviteAnnaAndBruno =
        {
            "wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "wait 1", "click OnlineFriendsScrollPanel/MiniFriendStatusPrefab(Clone)",
            "click OnlineFriendsScrollPanel/MiniFriendStatusPrefab(Clone)#2", "click MiniFriendsMenu/MiniFriendsMenuContainer/StartGameButton", "wait 1", "screen"
        };

        /// <summary>
        /// Logs in with two mutual friends, both announced as chat, so both appear in the mini
        /// menu's online list.
        /// </summary>
        static Server OnlineWithAnnaAndBruno(InProcessRun run)
        {
            Server server = LogInWith(run);
            server.ServerSends(Roster(IqType.result, Friend("Anna", Subscription.both), Friend("Bruno", Subscription.both)));
            server.ServerSends(Presence("Anna", Show.chat));
            server.ServerSends(Presence("Bruno", Show.chat));
            return server;
        }

        [Fact]
        public void AGameWithFriendsWhoAllAcceptRequestsAPartyRoomAndSendsThemItsToken()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            Server server = OnlineWithAnnaAndBruno(run);
            string invited = run.Play(InviteAnnaAndBruno);
            // Before any answer, the first friend has received exactly one message. Its Id field
            // ties the answers and the token to this invitation.
            string invitation = MessagesTo(server, "Anna").Single();
            string id = Field(invitation, "Id");
            // The answer is echoed in the JSON shape the client sends, with the matching Id and
            // Answer true. One answer lights only the first player's ActiveControl.
            server.ServerSends(Chat("Anna", "<matchmaking>InvitationAnswer{\"Id\":\"" + id + "\",\"From\":\"anna\",\"Answer\":true}"));
            string oneAccepted = run.Play("wait 1", "screen");
            server.ServerSends(Chat("Bruno", "<matchmaking>InvitationAnswer{\"Id\":\"" + id + "\",\"From\":\"bruno\",\"Answer\":true}"));
            string allAccepted = run.Play("wait 1", "screen");
            // Once both friends have answered, the client's last message to each of them is the
            // same TokenMsg. The second friend's second message carries the first friend's
            // forwarded answer.
            string token = MessagesTo(server, "Anna").Last();

            Assert.StartsWith("<matchmaking>Invitation{", invitation);
            Assert.Equal(invitation, MessagesTo(server, "Bruno").First());
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)/PlayerName dfLabel anna", invited);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)#2/PlayerName dfLabel bruno", invited);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)/ActiveControl", oneAccepted);
            Assert.DoesNotContain("PlayersScrollPanel/ActivityPrefab(Clone)#2/ActiveControl", oneAccepted);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)#2/ActiveControl", allAccepted);
            Assert.Contains("\"From\":\"anna\"", MessagesTo(server, "Bruno")[1]);
            Assert.Contains("Header/panelMatchmaking", allAccepted);
            Assert.StartsWith("<matchmaking>TokenMsg{", token);
            Assert.Equal(token, MessagesTo(server, "Bruno").Last());
            // The token's Server field names the matchmaking server. The test connects to it as
            // the first friend and joins with the Token field, and a Success status shows the
            // party room exists.
            var anna = Matchmaking.MatchmakingServer.Get(Field(token, "Server")).Connect();
            anna.JoinParty(new Matchmaking.MatchmakingServer.PlayerEntry { Name = "Anna", UserId = 2 }, Field(token, "Token"));
            Matchmaking.MatchmakingServer.Message joined;
            Assert.True(anna.TryReceive(out joined));
            Assert.Equal("Success", joined.Status);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void AGameWithFriendsWhoDoNotAnswerIsCancelledAfterThirtySeconds()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            OnlineWithAnnaAndBruno(run);
            run.Play(InviteAnnaAndBruno);
            // Polls every half second of real time, for at most 45 seconds, until the cancel text
            // shows. The elapsed time must then be 29 to 35 seconds, which is 30 seconds plus
            // slack for polling and frames.
            Stopwatch waited = Stopwatch.StartNew();
            string screen = "";
            while (waited.Elapsed < TimeSpan.FromSeconds(45) && !screen.Contains("SearchCancelledText"))
            {
                Thread.Sleep(500);
                screen = run.Play("wait 0.5", "screen");
            }

            Assert.InRange(waited.Elapsed.TotalSeconds, 29, 35);
            Assert.Contains("FriendsConnectingDialog/SearchCancelledPanel/SearchCancelledText dfLabel The party was canceled.", screen);
            Assert.DoesNotContain("FriendsConnectingDialog/ProgressPanel", screen);
            // After the cancel, the client no longer reports friends in its local party.
            Assert.False(global::XmppClient.instance.HasFriendsInPartyLocal);
        }

        [Fact]
        public void AQueuedFriendKeepsTheStartButtonWhenAnotherFriendGoesOffline()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            Server server = OnlineWithAnnaAndBruno(run);
            // Only the first friend is selected and queued. Then the second friend goes
            // unavailable.
            run.Play("wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "wait 1", "click OnlineFriendsScrollPanel/MiniFriendStatusPrefab(Clone)", "wait 1");
            server.ServerSends(Presence("Bruno", Show.NONE, PresenceType.unavailable));
            string queued = run.Play("wait 1", "screen");

            // The count drops to 1, but the start button stays because the queued friend is still
            // online.
            Assert.Contains("MiniFriendsMenu/FriendsCount dfLabel 1", queued);
            Assert.Contains("MiniFriendsMenuContainer/StartGameButton", queued);
            Assert.DoesNotContain("Exception", run.Log);
        }

        // ---- rules ----

        [Fact]
        public void PresencesMapToOnlinePlayingOrOfflineAndThePlayersOwnFollowsTheGame()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            Server server = LogInWith(run);
            // Read right after login, before any game, to check that the client's first own
            // presence was chat.
            Show connected = server.Show;
            string[] names = { "Anna", "Bruno", "Cora", "Dan", "Emil" };
            server.ServerSends(Roster(IqType.result, names.Select(name => Friend(name, Subscription.both)).ToArray()));
            // The expected mapping is chat to Online, dnd to Playing, and away and xa to Offline.
            // The fifth friend is chat but then sends unavailable, which also gives Offline.
            Show[] shows = { Show.chat, Show.dnd, Show.away, Show.xa, Show.chat };
            for (int i = 0; i < names.Length; i++)
                server.ServerSends(Presence(names[i], shows[i]));
            run.Play("wait 1");
            server.ServerSends(Presence("Emil", Show.NONE, PresenceType.unavailable));
            // Starts a practice game. While it runs, the client's own presences are captured (just
            // dnd). Quitting through the HUD and confirming then adds a chat presence.
            run.Play("wait 1", "click NewsMenu/PlayButton", "wait 2", "click PlayMenu/PracticeButton", "wait 2", "click OfflinePlay/playGameButton", "wait 3",
                "click RoomLobby/ChampionCardsScrollList/Geralt", "wait 1", "click RoomLobby/startButton", "wait 10");
            Show[] inGame = OwnPresences(server);
            run.Play("click HUDMiniMap/SettingsButton", "wait 1", "click HUDOptions/QuitButton", "wait 1", "click Dialog/ButtonLeft", "wait 5");

            Assert.Equal(new[] { XmppStatus.Online, XmppStatus.Playing, XmppStatus.Offline, XmppStatus.Offline, XmppStatus.Offline },
                names.Select(name => global::XmppClient.instance.GetFriendFromList(name).Status));
            Assert.Equal(Show.chat, connected);
            Assert.Equal(new[] { Show.dnd }, inGame);
            Assert.Equal(new[] { Show.dnd, Show.chat }, OwnPresences(server));
        }

        [Fact]
        public void TheXmppPasswordIsTheHashOfTheLowerCasedNameAndTheSalt()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            Server server = LogInWith(new InProcessRun());

            Assert.Equal("Gerald", server.Username);
            // The expected password is Base64 of SHA-1 over the UTF-8 bytes of the lower-cased
            // typed name followed by the salt, while the username keeps the typed case.
            Assert.Equal(Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes("gerald" + "SALT_PLACEHOLDER"))), server.Password);
        }

        [Fact]
        public void GameMessagesAreReadByTheirKindAndTheTokenIsTakenFromTheInviterOnly()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            Server server = OnlineWithAnnaAndBruno(run);
            // The same map name goes into the invitations and into the room the test requests
            // itself below. The id has the form counter@inviter.
            string map = "3x3_arena_pvp_cp_10";
            string id = "1@Anna";
            // A chat without the matchmaking prefix only produces the log line about a message
            // outside the system.
            server.ServerSends(Chat("Anna", "hello"));
            server.ServerSends(Chat("Anna", "<matchmaking>Invitation{\"Id\":\"" + id + "\",\"Inviter\":\"Anna\",\"Invited\":[\"Gerald\",\"Bruno\"],\"map\":\"" + map + "\",\"Mode\":\"COOP\"}"));
            string invited = run.Play("wait 1", "screen");
            // A second invitation from the other friend arrives while the first is on screen. The
            // accept click answers only the first inviter, so that inviter gets the only answer
            // message and the second friend gets none.
            server.ServerSends(Chat("Bruno", "<matchmaking>Invitation{\"Id\":\"2@Bruno\",\"Inviter\":\"Bruno\",\"Invited\":[\"Gerald\"],\"map\":\"" + map + "\",\"Mode\":\"PVP\"}"));
            string accepted = run.Play("click InvitationPanel/AcceptInvitationButton", "wait 1", "screen");
            // An answer carrying the second invitation's Id is logged as coming from a wrong
            // invite. The answer with the matching Id lights the second player's row.
            server.ServerSends(Chat("Anna", "<matchmaking>InvitationAnswer{\"Id\":\"2@Bruno\",\"From\":\"bruno\",\"Answer\":true}"));
            server.ServerSends(Chat("Anna", "<matchmaking>InvitationAnswer{\"Id\":\"" + id + "\",\"From\":\"bruno\",\"Answer\":true}"));
            string allAccepted = run.Play("wait 1", "screen");
            // The test acts as the inviter: it connects to the client's quick-game server and
            // requests a PVPCoop room for the three players. It then builds the TokenMsg from the
            // reply's game id and server address.
            var anna = Matchmaking.MatchmakingServer.Get(MatchmakingClient.QuickGameClient.Instance.Address).Connect();
            anna.RequestRoom(new Matchmaking.MatchmakingServer.PlayerEntry { Name = "Anna", UserId = 2 },
                new[] { new Matchmaking.MatchmakingServer.PlayerEntry { Name = "Gerald", UserId = 1 }, new Matchmaking.MatchmakingServer.PlayerEntry { Name = "Bruno", UserId = 3 } },
                map, "PVPCoop", false);
            Matchmaking.MatchmakingServer.Message party;
            Assert.True(anna.TryReceive(out party));
            string token = "<matchmaking>TokenMsg{\"Id\":\"" + id + "\",\"Token\":\"" + party.GameId + "\",\"Server\":\"" + party.ServerAddress + "\"}";
            // The token first arrives from a friend who is not the inviter and must not start
            // matchmaking. Only the copy from the inviter does.
            server.ServerSends(Chat("Bruno", token));
            string notFromTheInviter = run.Play("wait 1", "screen");
            server.ServerSends(Chat("Anna", token));
            string joined = run.Play("wait 1", "screen");

            Assert.Contains("message is out of system, from: anna  msg: hello", run.Log);
            Assert.Contains("FriendsConnectingDialog/InvitationPanel/InvitingPlayerName dfLabel Anna", invited);
            Assert.Equal(new[] { "<matchmaking>InvitationAnswer{\"Id\":\"" + id + "\",\"From\":\"gerald\",\"Answer\":true}" }, MessagesTo(server, "Anna"));
            Assert.Empty(MessagesTo(server, "Bruno"));
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)/ActiveControl", accepted);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)/PlayerName dfLabel Anna", accepted);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)#2/PlayerName dfLabel Bruno", accepted);
            Assert.DoesNotContain("InvitationPanel", accepted);
            Assert.Contains("answer from wrong invite", run.Log);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)#2/ActiveControl", allAccepted);
            Assert.Contains("token not matching current invitation, from: bruno", run.Log);
            Assert.DoesNotContain("Header/panelMatchmaking", notFromTheInviter);
            Assert.Contains("[MM] RequestReturn: Success", run.Log);
            Assert.Contains("Header/panelMatchmaking", joined);
        }

        // ---- the XMPP server's side ----

        /// <summary>
        /// Logs in from the start, the backend knowing the players as their own copies of the game
        /// made them; then the server logs in the client that the game listens to once the licence
        /// refused it.
        /// </summary>
        static Server LogInWith(InProcessRun run, params string[] players)
        {
            // The login commands run first. Backend registration and the wait for the refused
            // client follow once the run is past login.
            run.Play(LogIn);
            var backend = GameServer.BackendServer.Default;
            foreach (string name in players)
            {
                // The UserId in AddUser's Result is the key that AddUserProfile needs to create
                // the player's profile.
                var user = (Dictionary<string, object>)backend.Handle("User", "AddUser", new Dictionary<string, object> { { "User", new Dictionary<string, object> { { "Username", name } } } })["Result"];
                backend.Handle("UserProfile", "AddUserProfile", new Dictionary<string, object> { { "UserId", user["UserId"] } });
            }
            Stopwatch waited = Stopwatch.StartNew();
            Server client;
            // Polls every 20 ms for the client that the licence refused, failing the test after 60
            // seconds.
            while ((client = Server.Refused) == null)
            {
                Assert.True(waited.Elapsed < TimeSpan.FromSeconds(60), "no refused XMPP connection");
                Thread.Sleep(20);
            }
            // Completes the login on the server's side. Tests then push stanzas through the
            // returned object and read what it sent.
            client.ServerLogin();
            return client;
        }

        /// <summary>A user's JID as the server hands it out, its user part case-folded.</summary>
        static string Jid(string name)
        {
            // The user part is lower-cased, which is why roster names and answers appear in lower
            // case. The domain is the game's static XMPP server name, and the resource is fixed.
            return name.ToLower() + "@" + global::XmppClient.server + "/Android";
        }

        static RosterItem Friend(string name, Subscription subscription, Ask ask = Ask.NONE)
        {
            return new RosterItem { Jid = Jid(name), Subscription = subscription, Ask = ask };
        }

        /// <summary>The roster (a result) or a change of it (a push, set).</summary>
        static Iq Roster(IqType type, params RosterItem[] items)
        {
            // Roster pushes are IQ sets, and the first roster is an IQ result. An empty item list
            // gives an empty roster.
            var iq = new Iq { Type = type };
            var query = new XmppXElement("jabber:iq:roster", "query");
            foreach (RosterItem item in items)
                query.Add(item);
            iq.Add(query);
            return iq;
        }

        static Presence Presence(string from, Show show, PresenceType type = PresenceType.available)
        {
            // With no type given, the presence is available, and its show carries the friend's
            // state.
            return new Presence { From = Jid(from), Show = show, Type = type };
        }

        static Iq LastActivity(string from, int seconds)
        {
            // A jabber:iq:last result from the friend, with the seconds idle as an attribute of
            // the query.
            var iq = new Iq { Type = IqType.result, From = Jid(from) };
            var query = new XmppXElement("jabber:iq:last", "query");
            query.SetAttribute("seconds", seconds.ToString());
            iq.Add(query);
            return iq;
        }

        /// <summary>To whom the client sent presences of the type.</summary>
        static string[] Presences(Server server, PresenceType type)
        {
            // Returns the user part of each recipient. The client's own broadcasts, which have no
            // recipient, are read through OwnPresences instead.
            return server.Sent.OfType<Presence>().Where(p => p.Type == type).Select(p => p.To.User).ToArray();
        }

        /// <summary>The bodies of the messages the client sent to the user (whatever the case, as the server delivers them), in order.</summary>
        static string[] MessagesTo(Server server, string user)
        {
            // The comparison ignores case, so a message counts whether the client addressed the
            // capitalised name or the lower-cased JID.
            return server.Sent.OfType<Message>().Where(m => string.Equals(m.To.User, user, StringComparison.OrdinalIgnoreCase)).Select(m => m.Body).ToArray();
        }

        /// <summary>A text field of a message's JSON.</summary>
        static string Field(string body, string name)
        {
            // Takes the first "name":"value" pair whose value has no quote in it. A missing field
            // gives an empty string, so a caller's later assert fails instead of throwing here.
            return Regex.Match(body, "\"" + name + "\":\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>The shows of the presences the client sent to all, its own, in order.</summary>
        static Show[] OwnPresences(Server server)
        {
            // Presences with no recipient are the client's broadcasts of its own state, kept in
            // the order sent.
            return server.Sent.OfType<Presence>().Where(p => p.To == null).Select(p => p.Show).ToArray();
        }

        static Message Chat(string from, string body)
        {
            return new Message { From = Jid(from), Body = body };
        }
    }
}
