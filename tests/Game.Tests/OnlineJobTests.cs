/*
 * Drives online matches end to end: OnlineCopy starts the server program and host copies as
 * processes, and InProcessRun plays one more player inside the test. The in-process player's
 * frames advance only when the test calls Play. So each wait on another copy, through Until with a
 * copy or ShownOn, steps that player half a second at a time, keeping it in the match meanwhile.
 * Hero positions are parsed from "objects" output and compared across copies. At the end every
 * copy's log is searched for the word "Exception".
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Online play from the program's start: the stand-in servers, the headless master and the
    /// players, each a copy of the program as the README runs them. One player of the PvP match
    /// runs in the test's process, where the test moves its hero through the game's own
    /// dispatcher; the other moves its hero with the host's mouse.
    /// </summary>
    public class OnlineJobTests
    {
        /// <summary>
        /// Script from the login screen to the PvP menu; As replaces NAME with a player's name, so
        /// As("Anna", ToPvp) types Anna into the username field.
        /// </summary>
        static readonly string[] ToPvp = { "wait 3", "type Login/textFieldUsernameMobile NAME", "click Login/buttonOK", "wait 6", "click Tutorial/veteranButton", "wait 1",
            "click NewsMenu/PlayButton", "wait 1", "click PlayMenu/PVPButton", "wait 1" };

        static string[] As(string name, string[] commands)
        {
            // Builds a new array, leaving the shared script untouched; Replace changes every
            // "NAME" in a command, not just the first.
            return commands.Select(command => command.Replace("NAME", name)).ToArray();
        }

        /// <summary>Runs the in-process player's frames until its log holds text.</summary>
        static void Until(InProcessRun player, string text, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            // The log is checked before any frame runs, so text already logged returns at once
            // with no frames played.
            while (!player.Log.Contains(text))
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("No \"" + text + "\" in:\n" + player.Log);
                // The timeout counts wall-clock seconds, not game seconds, so slow frames mean
                // less game time before it fails.
                player.Play("wait 0.5");
            }
        }

        /// <summary>Runs the in-process player's frames until its screen shows text; returns the screen.</summary>
        static string Shown(InProcessRun player, string text, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Frames run before each screen is taken, so at least half a second passes even
                // when the text is already shown.
                string screen = player.Play("wait 0.5", "screen");
                if (screen.Contains(text))
                    return screen;
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("No \"" + text + "\" in:\n" + screen);
            }
        }

        /// <summary>Runs the in-process player's frames until the copy prints text; returns its output from from on.</summary>
        static string Until(InProcessRun player, OnlineCopy copy, string text, int from = 0, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            // The from index must already be reached in the output, as callers take it from
            // copy.Output.Length; the output only grows, so it stays valid.
            while (!copy.Output.Substring(from).Contains(text))
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("No \"" + text + "\" in:\n" + copy.Output.Substring(from));
                player.Play("wait 0.5");
            }
            return copy.Output.Substring(from);
        }

        static Vector3 Position(string objects, string name)
        {
            // The name may be followed by more non-space characters before a space and the three
            // coordinates; "_Heroes/Gerald (1.5, 0, -20.3)" gives (1.5, 0, -20.3).
            Match m = Regex.Match(objects, Regex.Escape(name) + @"\S* \((.*), (.*), (.*)\)");
            Assert.True(m.Success, "No " + name + " in:\n" + objects);
            return new Vector3(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value), float.Parse(m.Groups[3].Value));
        }

        /// <summary>Runs the in-process player's frames until the copy's screen shows text; returns the screen.</summary>
        static string ShownOn(InProcessRun player, OnlineCopy copy, string text, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Only output printed after this point is searched, so an earlier screen dump
                // cannot satisfy this round.
                int from = copy.Output.Length;
                // "screen-end" is no command, so the copy's "unknown command: screen-end" reply
                // marks where the screen dump ends.
                copy.Send("screen", "screen-end");
                string screen = Until(player, copy, "unknown command: screen-end", from);
                // Once the seconds pass it returns the last screen rather than throwing; each
                // single round still fails after Until's own 60 seconds.
                if (screen.Contains(text) || watch.Elapsed.TotalSeconds > seconds)
                    return screen;
            }
        }

        /// <summary>Fails with the first exception the log holds.</summary>
        static void NoException(string log)
        {
            int at = log.IndexOf("Exception");
            // The message is up to 3000 characters of log starting at the first "Exception", and
            // null when there is none.
            Assert.True(at < 0, at < 0 ? null : log.Substring(at, Math.Min(3000, log.Length - at)));
        }

        /// <summary>Whether a hero of the match, as this process sees it, has died.</summary>
        static bool HeroDied()
        {
            // True as soon as any hero entity this process knows has a death in its score.
            return EntityManager.instance.GetEntitiesOfType(EType.Hero).OfType<IHeroControllable>().Any(hero => hero.Score.Deaths > 0);
        }

        [Fact]
        public void TwoPlayersFoundForPvpPlayTheHeadlessMastersMatchEachSeesTheOthersHeroMoveAStoppedPlayerReconnectsAndASpectatorJoinsWithNoExceptionInAnyCopy()
        {
            // When InProcessRun.Elsewhere reports true, the body does not run in this call.
            if (InProcessRun.Elsewhere(this))
                return;
            // One preferences file serves both of Anna's copies, so the copy started after her
            // first one stops begins with what that one saved.
            string prefs = System.IO.Path.GetTempFileName();
            using (var servers = OnlineCopy.Servers())
            using (var master = OnlineCopy.Host(servers, "headless"))
            {
                // Points the in-process player's link at the same server process the copies use.
                ServerLink.Link.TestAddress = servers.Address;
                var anna = OnlineCopy.Host(servers, "", prefs);
                var gerald = new InProcessRun();
                // The master must have logged in before the players start their searches.
                master.WaitFor("Logged in");
                anna.Send(As("Anna", ToPvp));
                anna.Send("click PVPMenu/playGameButton");
                gerald.Play(As("Gerald", ToPvp));
                // Anna's first search must show a running ETA, and after the cancel her screen
                // must show panelPlayer with no panelMatchmaking (asserted below).
                string searching = anna.Screen("Header/labelETA dfLabel 00:");
                anna.Send("click Header/CancelMatchmakingButton");
                string cancelled = anna.Screen("Header/panelPlayer");
                anna.Send("click PVPMenu/playGameButton");
                anna.WaitFor("[MM] Status Update: SEARCHING", 60, anna.Output.Length - 10);
                gerald.Play("click PVPMenu/playGameButton");
                Until(gerald, "[MM] RoomFound: OK");
                // The match is found when both players report RoomFound: Gerald from his own log,
                // Anna from her output while Gerald's frames keep running.
                Until(gerald, anna, "[MM] RoomFound: OK");
                string annaLobby = anna.Screen("RoomLobby/readyButton");
                Shown(gerald, "RoomLobby/readyButton");
                gerald.Play("click RoomLobby/readyButton");
                anna.Send("click RoomLobby/readyButton");
                Until(gerald, "Game started", 120);
                Until(gerald, anna, "Game started", 0, 120);
                // Anna plays with the mouse, chosen before the players are let go.
                anna.Send("key BackQuote", "type Console/CommandLine inputMouse", "key Return", "key BackQuote");
                gerald.Play("wait 11");

                Vector3 start = PlayerManager.instance.LocalHero.Position;
                // Gerald's hero is sent 6 units along x; the asserts below require a gain of more
                // than 3 in his own view, in Anna's, and in Anna's reconnected copy.
                PlayerManager.InputDispatcher.MoveToPositionOnMap(start + new Vector3(6f, 0f, 0f));
                gerald.Play("wait 4");
                string seenByGerald = gerald.Play("objects Gerald");
                // Taken before sending, so only this answer is read; the echo of the unknown
                // "objects-end" marks where it ends.
                int from = anna.Output.Length;
                anna.Send("objects Gerald", "objects-end");
                string seenByAnna = Until(gerald, anna, "objects-end", from);
                // Anna's start is read from Gerald's view, which also gives her side of the map
                // for the click below.
                Vector3 annaStart = Position(gerald.Play("objects Anna"), "_Heroes/Anna");
                // A click on the ground toward the middle of the map, the bases being behind the heroes.
                anna.Send("mouse 640 " + (annaStart.z > 0 ? 200 : 520), "mousedown 0", "frames 2", "mouseup 0");
                gerald.Play("wait 5");
                // Anna's mouse click must have moved her hero more than 1 unit, as Gerald sees it.
                string annaSeenByGerald = gerald.Play("objects Anna");

                // Kills Anna's process while the match goes on for Gerald and the master.
                anna.Dispose();
                gerald.Play("wait 2");
                using (var annaAgain = OnlineCopy.Host(servers, "", prefs))
                {
                    // The reopened copy must offer to reconnect; Gerald's frames keep running
                    // while its screen is polled.
                    string asked = ShownOn(gerald, annaAgain, "Reconnect?");
                    annaAgain.Send("click Dialog/ButtonRight");
                    Until(gerald, annaAgain, "Game started", 0, 120);
                    from = annaAgain.Output.Length;
                    annaAgain.Send("objects Gerald", "objects-end");
                    string seenAgain = Until(gerald, annaAgain, "objects-end", from);
                    // The headless master's minion waves reach the players' copies.
                    var waves = Stopwatch.StartNew();
                    string minions = gerald.Play("objects Minion");
                    // Polls once a second for up to 60 seconds without failing; the assert on
                    // MinionMeleeWest(Clone) decides.
                    while (!minions.Contains("(Clone)") && waves.Elapsed.TotalSeconds < 60)
                        minions = gerald.Play("wait 1", "objects Minion");
                    // The bots fight from the start: the match runs until their bullets have killed a hero.
                    var fight = Stopwatch.StartNew();
                    // Runs Gerald's frames for up to 240 seconds until a death is seen; heroDied
                    // records the result for the assert.
                    while (!HeroDied() && fight.Elapsed.TotalSeconds < 240)
                        gerald.Play("wait 1");
                    bool heroDied = HeroDied();
                    string spectated;
                    using (var carl = OnlineCopy.Host(servers))
                    {
                        carl.Send(As("Carl", ToPvp));
                        carl.Send("click PVPMenu/spectateGameButton");
                        Until(gerald, carl, "Game started", 0, 120);
                        gerald.Play("wait 10");
                        // Carl's output is taken after ten more seconds of the match and before
                        // his copy is stopped.
                        spectated = carl.Output;
                    }

                    Assert.Contains("Header/labelETA dfLabel 00:", searching);
                    Assert.Contains("Header/panelPlayer dfPanel", cancelled);
                    Assert.DoesNotContain("Header/panelMatchmaking", cancelled);
                    Assert.Contains("Joining PVP match: room-", gerald.Log);
                    Assert.Contains("RoomLobby/readyButton dfButton", annaLobby);
                    Assert.True(Position(seenByGerald, "_Heroes/Gerald").x > start.x + 3f, seenByGerald);
                    Assert.True(Position(seenByAnna, "_Heroes/Gerald").x > start.x + 3f, seenByAnna);
                    Assert.True((Position(annaSeenByGerald, "_Heroes/Anna") - annaStart).magnitude > 1f, annaSeenByGerald);
                    Assert.Contains("Dialog/TextMessage dfLabel Your game is still running. Reconnect?", asked);
                    Assert.True(Position(seenAgain, "_Heroes/Gerald").x > start.x + 3f, seenAgain);
                    Assert.Contains("MinionMeleeWest(Clone)", minions);
                    Assert.True(heroDied, "no hero died");
                    // Anna's first copy is checked through the output it printed before it was
                    // stopped.
                    foreach (string log in new[] { gerald.Log, anna.Output, annaAgain.Output, spectated, master.Output, servers.Output })
                        NoException(log);
                }
            }
            System.IO.File.Delete(prefs);
        }
    
        static readonly string[] ToPlayMenu = { "wait 3", "type Login/textFieldUsernameMobile NAME", "click Login/buttonOK", "wait 6", "click Tutorial/veteranButton", "wait 1",
            "click NewsMenu/PlayButton", "wait 1" };

        [Fact]
        public void ACustomRoomIsCreatedAndJoinedAndJoiningsErrorsShowTheirPopups()
        {
            // All players here are separate processes, so the test needs no in-process run.
            using (var servers = OnlineCopy.Servers())
            using (var anna = OnlineCopy.Host(servers))
            using (var bruno = OnlineCopy.Host(servers))
            {
                anna.Send(As("Anna", ToPlayMenu));
                bruno.Send(As("Bruno", ToPlayMenu));
                bruno.Send("click PlayMenu/COOPButton", "wait 1", "click COOPMenu/playGameButton");
                // A COOP search with no room waiting must end in the "No server is available."
                // dialog.
                string noServer = bruno.Screen("Dialog/TextMessage");
                // Made once Bruno's search has ended, so that the search finds no room waiting.
                anna.Send("click PlayMenu/CreateGameButton", "wait 1", "click CreateGame/playGameButton");
                // Bruno dismisses the dialog and returns through the main menu to the list of open
                // games.
                bruno.Send("click Dialog/ButtonCenter", "wait 3", "click NewsMenu/PlayButton", "wait 1", "click PlayMenu/JoinGameButton");
                // Waits for Anna's room, named test_room by the game's create flow, to be listed.
                string rooms = bruno.Screen("GameListItem(Clone)/playerLabel dfLabel test_room");
                bruno.Send("click JoinGame/joinButton");
                string annaLobby = anna.Screen("RoomLobby/readyButton");
                string brunoLobby = bruno.Screen("RoomLobby/readyButton");
                anna.Send("click RoomLobby/readyButton");
                bruno.Send("click RoomLobby/readyButton");
                anna.WaitFor("Game started", 120);
                bruno.WaitFor("Game started", 120);

                // The servers are stopped while both players are in the game, so Anna's next
                // attempt to create a room must fail with "Can't connect to the server."
                servers.Dispose();
                anna.Send("click HUDMiniMap/SettingsButton", "wait 1", "click HUDOptions/QuitButton", "wait 1", "click Dialog/ButtonLeft", "wait 5",
                    "click NewsMenu/PlayButton", "wait 1", "click PlayMenu/CreateGameButton", "wait 1", "click CreateGame/playGameButton");
                string unreachable = anna.Screen("Dialog/TextMessage dfLabel Can't");

                Assert.Contains("Dialog/TextMessage dfLabel No server is available.", noServer);
                Assert.Contains("Creating Custom Match: test_room", anna.Output);
                Assert.Contains("playerLabel dfLabel test_room", rooms);
                Assert.Contains("RoomLobby/readyButton dfButton", annaLobby);
                Assert.Contains("RoomLobby/readyButton dfButton", brunoLobby);
                Assert.Contains("Dialog/TextMessage dfLabel Can't connect to the server.", unreachable);
            }
        }
    }
}
