/*
 * Drives the whole game in process with scripted steps ("wait n" seconds, "frames n", "click
 * path", "type path text", "screen") and checks how a match ends and what follows it. The winner
 * can come from a fallen base, a direct ShowWinner call, tickets running out or the time limit,
 * and the tests then check the HUD, summary, rewards, replay upload and bug report. Each test
 * builds its own InProcessRun and plays the shared step arrays in order. LogIn must come before
 * Practice, and BackToTheMenu returns to the main menu so a second Practice can run in the same
 * session. Between steps the tests read and change live singletons such as GameManager.instance
 * and PlayerManager.instance, so each assert sees the state the steps before it left behind.
 */
using System.Linq;
using System.Reflection;
using Assets._Client;
using Assets._Controllable.Base;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Network;
using Assets.game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The match's end, from the program's start: the winner by each mode's rule, the score, the
    /// summary and the rewards, the return to the menu, and the report a player sends.
    /// </summary>
    public class MatchEndTests
    {
        /// <summary>
        /// Waits for the login screen, types a name, confirms and picks the veteran choice on the
        /// tutorial screen, ending at the main menu.
        /// </summary>
        static readonly string[] LogIn = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1" };

        /// <summary>
        /// Expects the main menu to be showing; it starts an offline practice match, picks a hero
        /// and waits 12 seconds for the map to load and play to begin.
        /// </summary>
        static readonly string[] Practice = { "click NewsMenu/PlayButton", "wait 2", "click PlayMenu/PracticeButton", "wait 2",
            "click OfflinePlay/playGameButton", "wait 3", "click RoomLobby/ChampionCardsScrollList/Geralt", "wait 1", "click RoomLobby/startButton", "wait 12" };

        /// <summary>
        /// Waits out the after-game screen, claims the reward and leaves the summary, so the next
        /// Practice starts from the main menu.
        /// </summary>
        static readonly string[] BackToTheMenu = { "wait 30", "click RewardDialog/claimButton", "wait 1", "click Summary/exitButton", "wait 2" };

        /// <summary>
        /// Any team other than West maps to West, so the result is only meaningful with two teams.
        /// </summary>
        static Team Other(Team team)
        {
            return team == Team.West ? Team.East : Team.West;
        }

        [Fact]
        public void WhenTheEnemyBaseFallsTheHudShowsVictoryAndTheMenuTheSummaryAndTheRewardsThatTheProfileGets()
        {
            // When Elsewhere says so, the test returns without checking anything; every in-process
            // test here opens with this guard.
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            // GameRun.After appends "screen" to the login steps, so before holds the header's
            // starting resource, which is compared with the value after the rewards.
            string before = run.Play(GameRun.After(LogIn, "screen"));
            run.Play(Practice);
            IHeroControllable me = PlayerManager.instance.LocalHero;
            // The enemy base is the first base whose team differs from the local hero's.
            Base enemyBase = Object.FindObjectsOfType<Base>().First(b => b.EntityTeam != me.EntityTeam);

            // One hit from the local hero worth ten times the base's maximum life is meant to
            // bring the base down at once, ending the match with the hero's team as winner.
            enemyBase.Controller.HandleHit(enemyBase.MaxLife * 10f, me, null);
            // One frame lets the match end take effect, and clicking HUDResults brings up the
            // summary while the game layout is still on screen.
            string hud = run.Play("frames 1", "click HUDResults", "screen");
            // After 29 more seconds the game layout is expected to be gone, with the summary and
            // its reward dialog showing.
            string menu = run.Play("wait 29", "screen");
            string after = run.Play(GameRun.After(BackToTheMenu, "screen"));

            Assert.Equal(me.EntityTeam, GameManager.instance.Winner);
            Assert.Contains("HudScore/victory dfSprite", hud);
            Assert.DoesNotContain("HudScore/defeat dfSprite", hud);
            Assert.Contains("GameLayout/HUDSummary/", hud);
            // The path is built from the team. For West it reads
            // "Summary/westTeamPanel/WestPlayer0/nameLabel dfLabel": a lowercase panel prefix and
            // a capitalised player name.
            Assert.Contains("Summary/" + me.EntityTeam.ToString().ToLower() + "TeamPanel/" + me.EntityTeam + "Player0/nameLabel dfLabel", menu);
            Assert.Contains("Summary/RewardDialog/ExperienceLabel dfLabel 10", menu);
            Assert.Contains("Summary/RewardDialog/mainReagent/LabelValue dfLabel +1", menu);
            Assert.DoesNotContain("GameLayout/", menu);
            // The main resource goes from 100 to 101, matching the +1 reagent shown in the reward
            // dialog.
            Assert.Contains("Header/resourceMain dfLabel 100", before);
            Assert.Contains("Header/resourceMain dfLabel 101", after);
            // run.Log holds the log of every step played so far in this run.
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void TheWinnerIsShownOnceAGameAndTheGameQuitsNoSoonerThanFourSecondsAfterIt()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            run.Play(Practice);
            Team mine = PlayerManager.instance.LocalHeroTeam;

            // ShowWinner is called twice with opposite teams; the asserts expect the first call to
            // set the winner and the second to be ignored.
            GameManager.instance.ShowWinner(Other(mine));
            GameManager.instance.ShowWinner(mine);
            Assert.Equal(Other(mine), GameManager.instance.Winner);
            Assert.Equal(GameStateType.AfterGame, GameStateManager.Current.Type);

            // After FinishGame, the first check at 3.8 seconds and the second at 4.2 seconds bound
            // the delay before the main menu starts loading.
            GameManager.instance.FinishGame();
            run.Play("wait 3.8");
            Assert.DoesNotContain("Loading level goToMain", run.Log);
            run.Play("wait 0.4");
            Assert.Contains("Loading level goToMain", run.Log);

            run.Play(BackToTheMenu);
            run.Play(Practice);
            // If the once-a-game guard were not reset for the new match, this call would be
            // ignored and Winner would stay Other(mine), so the assert shows the second game
            // accepts a winner of its own.
            GameManager.instance.ShowWinner(Other(GameManager.instance.Winner));
            Assert.NotEqual(Other(mine), GameManager.instance.Winner);
        }

        [Fact]
        public void ATeamLosesWhenItsTicketsRunOutAndAtTheTimeLimitTheTeamWithMoreKillsWins()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            run.Play(Practice);
            Hero[] heroes = Object.FindObjectsOfType<Hero>();
            Hero west = heroes.First(hero => hero.EntityTeam == Team.West), east = heroes.First(hero => hero.EntityTeam == Team.East);
            // The ticket quest is added at run time, and one frame lets it start before any deaths
            // are reported.
            var tickets = new GameObject("TicketCaptureQuest").AddComponent<TicketCaptureQuest>();
            run.Play("frames 1");

            // Reports startTickets - 1 deaths of the west hero, killed by the east hero. With 10
            // starting tickets, nine deaths leave West one ticket while the match keeps running.
            for (int death = 0; death < tickets.startTickets - 1; death++)
                EntityManager.instance.NotifyAboutDeath(west, east, new HitInfo[0]);
            Assert.Equal(1, tickets.WestTicketsCount);
            Assert.Equal(GameStateType.PlayingGame, GameStateManager.Current.Type);
            // An east death costs East one ticket and leaves West untouched.
            EntityManager.instance.NotifyAboutDeath(east, west, new HitInfo[0]);
            Assert.Equal(tickets.startTickets - 1, tickets.EastTicketsCount);
            // West's last ticket goes, and East is expected to win.
            EntityManager.instance.NotifyAboutDeath(west, east, new HitInfo[0]);
            Assert.Equal(Team.East, GameManager.instance.Winner);

            run.Play(BackToTheMenu);
            run.Play(Practice);
            heroes = Object.FindObjectsOfType<Hero>();
            // In the second match West heroes get two kills each and East heroes one, so West
            // leads at the time limit.
            foreach (Hero hero in heroes)
                hero.Score.Kills = hero.EntityTeam == Team.West ? 2 : 1;
            // Reflection moves the private gameStartTime back by the full match length, so the
            // limit has already passed. GetField returns null if the field is renamed, and the
            // SetValue call then throws. The 1.1 second wait gives the game time to notice and
            // declare West the winner.
            typeof(GameManager).GetField("gameStartTime", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(GameManager.instance, GameManager.instance.GameStartTime - GameManager.MaxGameLengthInSeconds);
            run.Play("wait 1.1");
            Assert.Equal(Team.West, GameManager.instance.Winner);
        }

        [Fact]
        public void TheGameMasterUploadsTheReplayOfItsMatchAndTheReplayServerServesThatMatchBack()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            // Creates a hosted online game through the create-game menu and readies up; the 20
            // second wait covers loading the map.
            run.Play("click NewsMenu/PlayButton", "wait 1", "click PlayMenu/CreateGameButton", "wait 1", "click CreateGame/playGameButton", "wait 2",
                "click RoomLobby/readyButton", "wait 20");
            Room room = NetworkManager.instance.CurrentRoom;
            IHeroControllable me = PlayerManager.instance.LocalHero;
            Base enemyBase = Object.FindObjectsOfType<Base>().First(b => b.EntityTeam != me.EntityTeam);
            // The length is taken just before the base falls, and the replay's GameLength must
            // match it to within one second.
            float length = NetworkManager.instance.ServerTimeInSeconds - GameManager.instance.GameStartTime;
            enemyBase.Controller.HandleHit(enemyBase.MaxLife * 10f, me, null);
            // After the win the player quits through the settings and the quit dialog; the waits
            // give the upload time to finish before the replay is fetched.
            run.Play("wait 1", "click HUDMiniMap/SettingsButton", "wait 1", "click HUDOptions/QuitButton", "wait 1", "click Dialog/ButtonLeft", "wait 5");

            // The replay is fetched from the default replay server by the room's match id.
            var replay = ReplayDeSerializer.GetReplayDeSerializer(Replays.ReplayServer.Default.Address, room.matchID.ToString());

            Assert.True(room.matchID > 0);
            Assert.Equal(me.EntityTeam, replay.WinnerTeam);
            Assert.Equal(length, replay.GameLength, 1f);
            Assert.Equal(BuildInfo.instance.FullVersion, replay.FullVersion);
            Assert.Equal(room.maptype, replay.MapType);
            Assert.Equal(room.mapAsset, replay.MapAsset);
            Assert.Contains("Gerald", replay.Players.Select(player => player.Name));
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void ABugReportReachesTheReportsServerAndItsSenderGoesAway()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(LogIn);
            // The count is taken first because the server's list may already hold reports from
            // earlier tests.
            int received = Reports.ReportsServer.Default.Received.Count;

            // The command name is passed as the first argument, followed by the words that form
            // the title.
            object answer = ConsoleCommands.ReportBug("reportBug", "Hero", "stuck");
            // The sender object exists right after the call; three frames later it is expected to
            // have sent the report and removed itself.
            Assert.NotNull(GameObject.Find("Report sender"));
            run.Play("frames 3");

            Assert.Equal("Bug report sent: Hero stuck", answer);
            Assert.Equal(received + 1, Reports.ReportsServer.Default.Received.Count);
            var report = Reports.ReportsServer.Default.Received.Last();
            // The title arrives as UTF-8 bytes, with the two arguments joined by a space.
            Assert.Equal("Hero stuck", System.Text.Encoding.UTF8.GetString(report["title"]));
            Assert.True(report.ContainsKey("file_log"));
            Assert.Contains("Bug sending result: {\"result\": true}", run.Log);
            Assert.Null(GameObject.Find("Report sender"));
        }
    }
}
