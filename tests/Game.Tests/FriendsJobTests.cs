using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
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
    /// The friends jobs, from the program's start. The licence refuses every XMPP connection; behind
    /// that refusal the test plays the XMPP server through the MatriX stand-in's client.
    /// </summary>
    public class FriendsJobTests
    {
        static readonly string[] LogIn = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10" };

        [Fact]
        public void TheRosterFillsTheFriendsListsWithEachFriendsPresence()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            Server server = Connect();
            server.ServerSends(Roster(IqType.result, Friend("Anna", Subscription.both), Friend("Bruno", Subscription.both), Friend("Cora", Subscription.both)));
            server.ServerSends(Presence("Anna", Show.chat));
            server.ServerSends(Presence("Bruno", Show.dnd));
            run.Play("wait 1");
            server.ServerSends(LastActivity("Cora", 7200));
            string online = run.Play("wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "wait 1", "screen");
            string inGame = run.Play("click TabStrip/InGameTab", "wait 1", "screen");
            string list = run.Play("click ShowFriendsMenuButton", "wait 1", "screen");

            Assert.Contains("MiniFriendsMenu/FriendsCount dfLabel 2", online);
            Assert.Contains("OnlineFriendsScrollPanel/MiniFriendStatusPrefab(Clone)/FriendNameLabel dfLabel Anna", online);
            Assert.Contains("InGameFriendsScrollPanel/MiniFriendStatusPrefab(Clone)/FriendNameLabel dfLabel Bruno", inGame);
            Assert.DoesNotContain("Cora", online + inGame);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel Anna", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/StatusLabel dfLabel Online", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)#2/StatusLabel dfLabel Playing", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)#3/NameLabel dfLabel Cora", list);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)#3/StatusLabel dfLabel Offline", list);
            Assert.Equal("2h", global::XmppClient.instance.GetFriendFromList("Cora").LastActivityString);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void APlayerFoundByNameIsInvitedAndBecomesAFriendOnceTheyAccept()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            Player("Bella");
            Server server = Connect();
            server.ServerSends(Roster(IqType.result));
            string found = run.Play("click MiniFriendsMenu/ShowMiniFriendsButton", "click ShowFriendsMenuButton", "wait 1", "click FriendsMenu/SearchFriendCategoryButton",
                "type SearchUsernameLabel Bel", "click SearchForFriend", "wait 1", "screen");
            string invited = run.Play("click InviteFriendScrollPanel/FriendSearchAcceptListPrefab(Clone)/InviteButton", "wait 1", "screen");
            string[] subscribed = Presences(server, PresenceType.subscribe);
            server.ServerSends(Roster(IqType.set, Friend("Bella", Subscription.none, Ask.subscribe)));
            server.ServerSends(Roster(IqType.set, Friend("Bella", Subscription.to)));
            server.ServerSends(Presence("Bella", Show.NONE, PresenceType.subscribe));
            server.ServerSends(Roster(IqType.set, Friend("Bella", Subscription.both)));
            string friends = run.Play("wait 1", "click FriendsMenu/ContactsCategoryButton", "wait 1", "screen");

            Assert.Contains("InviteFriendScrollPanel/FriendSearchAcceptListPrefab(Clone)/PlayerName dfLabel Bella", found);
            Assert.Contains("InviteFriendScrollPanel/FriendSearchAcceptListPrefab(Clone)/Level dfLabel 1", found);
            Assert.Contains("FriendSearchAcceptListPrefab(Clone)/AddFriendIcon", found);
            Assert.Contains("FriendSearchAcceptListPrefab(Clone)/PendingInvitationIcon", invited);
            Assert.Equal(new[] { "Bella" }, subscribed);
            Assert.Equal(new[] { "Bella" }, Presences(server, PresenceType.subscribed));
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel Bella", friends);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void InvitationsReceivedShowInTheListAndAreAcceptedOrRejected()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            Server server = Connect();
            server.ServerSends(Roster(IqType.result));
            server.ServerSends(Presence("Carl", Show.NONE, PresenceType.subscribe));
            server.ServerSends(Presence("Dora", Show.NONE, PresenceType.subscribe));
            string received = run.Play("wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "click ShowFriendsMenuButton", "wait 1",
                "click FriendsMenu/PendingInvitesCategoryButton", "wait 1", "screen");
            string answered = run.Play("click PendingInvitationsScrollPanel/BecomeFriendInvitationListItemPrefab(Clone)/AcceptButton",
                "click PendingInvitationsScrollPanel/BecomeFriendInvitationListItemPrefab(Clone)/DeclineButton", "wait 1", "screen");
            server.ServerSends(Roster(IqType.set, Friend("Carl", Subscription.from)));
            server.ServerSends(Roster(IqType.set, Friend("Carl", Subscription.from, Ask.subscribe)));
            string friends = run.Play("wait 1", "click FriendsMenu/ContactsCategoryButton", "wait 1", "screen");

            Assert.Contains("MiniFriendsMenu/InvitationIcon", received);
            Assert.Contains("PendingInvitationsScrollPanel/BecomeFriendInvitationListItemPrefab(Clone)/UsernameLabel dfLabel Carl", received);
            Assert.Contains("PendingInvitationsScrollPanel/BecomeFriendInvitationListItemPrefab(Clone)#2/UsernameLabel dfLabel Dora", received);
            Assert.DoesNotContain("BecomeFriendInvitationListItemPrefab", answered);
            Assert.DoesNotContain("MiniFriendsMenu/InvitationIcon", answered);
            Assert.Equal(new[] { "carl" }, Presences(server, PresenceType.subscribed));
            Assert.Equal(new[] { "dora" }, Presences(server, PresenceType.unsubscribed));
            Assert.Equal(new[] { "Carl" }, Presences(server, PresenceType.subscribe));
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel Carl", friends);
            Assert.DoesNotContain("Dora", friends);
        }

        [Fact]
        public void ADeletedFriendLeavesTheLists()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            Server server = Connect();
            server.ServerSends(Roster(IqType.result, Friend("Anna", Subscription.both), Friend("Bruno", Subscription.both)));
            server.ServerSends(Presence("Anna", Show.chat));
            string before = run.Play("wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "click ShowFriendsMenuButton", "wait 1", "screen");
            string asked = run.Play("click ContactsScrollPanel/FriendsActivityListPrefab(Clone)/RemoveFriendButton", "wait 1", "screen");
            string after = run.Play("click Dialog/ButtonLeft", "wait 1", "screen");

            Assert.Contains("MiniFriendsMenu/FriendsCount dfLabel 1", before);
            Assert.Contains("Dialog/TextMessage dfLabel Do you want to remove your friend Anna?", asked);
            Assert.Equal(new[] { "Anna" }, server.Sent.OfType<Iq>().Where(iq => iq.Query != null && iq.Query.Name.LocalName == "query" && iq.Type == IqType.set)
                .SelectMany(iq => iq.Query.Elements().OfType<RosterItem>()).Where(item => item.Subscription == Subscription.remove).Select(item => item.Jid.User));
            Assert.DoesNotContain("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel Anna", after);
            Assert.DoesNotContain("MiniFriendsMenu/FriendsCount", after);
            Assert.Contains("ContactsScrollPanel/FriendsActivityListPrefab(Clone)/NameLabel dfLabel Bruno", after);
            Assert.DoesNotContain("MiniFriendsMenu/FriendsCount", after);
        }

        static readonly string[] InviteAnnaAndBruno =
        {
            "wait 1", "click MiniFriendsMenu/ShowMiniFriendsButton", "wait 1", "click OnlineFriendsScrollPanel/MiniFriendStatusPrefab(Clone)",
            "click OnlineFriendsScrollPanel/MiniFriendStatusPrefab(Clone)#2", "click MiniFriendsMenu/MiniFriendsMenuContainer/StartGameButton", "wait 1", "screen"
        };

        static Server OnlineWithAnnaAndBruno(InProcessRun run)
        {
            run.Play(LogIn);
            Server server = Connect();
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
            string invitation = MessagesTo(server, "Anna").Single();
            string id = Field(invitation, "Id");
            server.ServerSends(Chat("Anna", "<matchmaking>InvitationAnswer{\"Id\":\"" + id + "\",\"From\":\"anna\",\"Answer\":true}"));
            string oneAccepted = run.Play("wait 1", "screen");
            server.ServerSends(Chat("Bruno", "<matchmaking>InvitationAnswer{\"Id\":\"" + id + "\",\"From\":\"bruno\",\"Answer\":true}"));
            string allAccepted = run.Play("wait 1", "screen");
            string token = MessagesTo(server, "Anna").Last();

            Assert.StartsWith("<matchmaking>Invitation{", invitation);
            Assert.Equal(invitation, MessagesTo(server, "Bruno").First());
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)/PlayerName dfLabel Anna", invited);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)#2/PlayerName dfLabel Bruno", invited);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)/ActiveControl", oneAccepted);
            Assert.DoesNotContain("PlayersScrollPanel/ActivityPrefab(Clone)#2/ActiveControl", oneAccepted);
            Assert.Contains("PlayersScrollPanel/ActivityPrefab(Clone)#2/ActiveControl", allAccepted);
            Assert.Contains("\"From\":\"anna\"", MessagesTo(server, "Bruno")[1]);
            Assert.Contains("Header/panelMatchmaking", allAccepted);
            Assert.StartsWith("<matchmaking>TokenMsg{", token);
            Assert.Equal(token, MessagesTo(server, "Bruno").Last());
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
            Server server = OnlineWithAnnaAndBruno(run);
            run.Play(InviteAnnaAndBruno);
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
            Assert.False(global::XmppClient.instance.HasFriendsInPartyLocal);
        }

        // ---- the XMPP server's side ----

        /// <summary>The client that the game listens to once the licence refused it, logged in by the server.</summary>
        static Server Connect()
        {
            Stopwatch waited = Stopwatch.StartNew();
            Server client;
            while ((client = Server.Refused) == null)
            {
                Assert.True(waited.Elapsed < TimeSpan.FromSeconds(60), "no refused XMPP connection");
                Thread.Sleep(20);
            }
            client.ServerLogin();
            return client;
        }

        static string Jid(string name)
        {
            return name + "@" + global::XmppClient.server + "/Android";
        }

        static RosterItem Friend(string name, Subscription subscription, Ask ask = Ask.NONE)
        {
            return new RosterItem { Jid = Jid(name), Subscription = subscription, Ask = ask };
        }

        /// <summary>The roster (a result) or a change of it (a push, set).</summary>
        static Iq Roster(IqType type, params RosterItem[] items)
        {
            var iq = new Iq { Type = type };
            var query = new XmppXElement("jabber:iq:roster", "query");
            foreach (RosterItem item in items)
                query.Add(item);
            iq.Add(query);
            return iq;
        }

        static Presence Presence(string from, Show show, PresenceType type = PresenceType.available)
        {
            return new Presence { From = Jid(from), Show = show, Type = type };
        }

        static Iq LastActivity(string from, int seconds)
        {
            var iq = new Iq { Type = IqType.result, From = Jid(from) };
            var query = new XmppXElement("jabber:iq:last", "query");
            query.SetAttribute("seconds", seconds.ToString());
            iq.Add(query);
            return iq;
        }

        /// <summary>To whom the client sent presences of the type.</summary>
        static string[] Presences(Server server, PresenceType type)
        {
            return server.Sent.OfType<Presence>().Where(p => p.Type == type).Select(p => p.To.User).ToArray();
        }

        /// <summary>A player the backend knows, with a profile, as their own copy of the game made them.</summary>
        static void Player(string name)
        {
            var backend = GameServer.BackendServer.Default;
            var user = (Dictionary<string, object>)backend.Handle("User", "AddUser", new Dictionary<string, object> { { "User", new Dictionary<string, object> { { "Username", name } } } })["Result"];
            backend.Handle("UserProfile", "AddUserProfile", new Dictionary<string, object> { { "UserId", user["UserId"] } });
        }

        /// <summary>The bodies of the messages the client sent to the user, in order.</summary>
        static string[] MessagesTo(Server server, string user)
        {
            return server.Sent.OfType<Message>().Where(m => m.To.User == user).Select(m => m.Body).ToArray();
        }

        /// <summary>A text field of a message's JSON.</summary>
        static string Field(string body, string name)
        {
            return Regex.Match(body, "\"" + name + "\":\"([^\"]*)\"").Groups[1].Value;
        }

        static Message Chat(string from, string body)
        {
            return new Message { From = Jid(from), Body = body };
        }
    }
}
