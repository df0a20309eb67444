/*
 * Checks the main menu's news, credits, shop links and leaderboards, and the achievements reported
 * after a won match. The first test keeps one GameSession alive and calls Ask several times in a
 * row, so each step group starts where the previous one ended. The second runs in process with the
 * platform set before the run starts, and reads the sign-in, leaderboard and achievement records
 * that Social keeps.
 */
using System.Linq;
using Assets._Client;
using Assets._Controllable.Base;
using Assets._Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's news, credits and leaderboards, from the program's start, as a player drives them.</summary>
    public class NewsJobTests
    {
        static readonly string[] LogIn = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1" };

        [Fact]
        public void TheNewsShowTheirTextsAndOpenTheTutorialAndTheShopAtTheirHeroAndTheCreditsOpenAndClose()
        {
            // The using block disposes the session even when an assert fails.
            using (var game = new GameSession(LogIn))
            {
                string menu = game.Ask("screen");
                // Credits are reached through the settings menu; the next Ask goes back and
                // escapes to the main menu before the news buttons are pressed.
                string credits = game.Ask("click NewsMenu/SettingsButton", "wait 1", "click SettingsMenu/CreditsButton", "wait 1", "screen");
                string back = game.Ask("click Navigation/BackButton", "wait 1", "key Escape", "wait 1", "screen");
                string news = game.Ask("click NewsMenu/FirstNewsButton", "wait 1", "click NewsMenu/SecondNewsButton", "wait 2", "screen");
                // Escape leaves the news page, and the shop opens at a hero picked by its ribbon
                // index.
                string shop = game.Ask("key Escape", "wait 1", "click NewsMenu/ShopButton", "wait 2", "click RibbonsScrollPanel/HeroRibbon#2", "wait 1", "screen");

                Assert.Contains("NewsOverlay/news1/TopLabel dfLabel Watch the tutorial", menu);
                Assert.Contains("NewsOverlay/news2/TopLabel dfLabel Silver dragon armor", menu);
                Assert.Contains("MainMenu/Credits dfPanel", credits);
                Assert.DoesNotContain("MainMenu/Credits dfPanel", back);
                Assert.Contains("NewsMenu/PlayButton dfButton", back);
                Assert.Contains("Application.OpenURL http://game.example/tutorial", news);
                Assert.Contains("PanelHeroArmors/SkinPage/Title dfLabel Silver Dragon Scales", news);
                Assert.Contains("PanelHeroOwnership/StatsPage/Title dfLabel Letho of Gulet - Skills", shop);
                // All outputs are joined so one check covers every step group.
                Assert.DoesNotContain("Exception", menu + credits + back + news + shop);
            }
        }

        [Fact]
        public void TheLeaderboardsAskForTheSignInUntilThePlayerIsSignedInThenOpenAndAWonMatchReportsItsAchievements()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            // The platform is set before the run so the menu takes the platform's sign-in path for
            // leaderboards.
            Application.RunOn(RuntimePlatform.IPhonePlayer);
            var run = new InProcessRun();
            run.Play(LogIn);
            run.Play("click NewsMenu/LeaderboardsButton", "wait 1");
            // Before sign-in, the button opens a link instead of showing the leaderboards.
            Assert.Contains("Application.OpenURL gamecenter:", run.Log);
            Assert.Equal(0, Social.LeaderboardsShown);

            // After signing in with an id and a name, one more click shows the leaderboards once.
            Social.SignIn("G:1", "Gerald");
            run.Play("click NewsMenu/LeaderboardsButton", "wait 1");
            Assert.Equal(1, Social.LeaderboardsShown);

            run.Play("click NewsMenu/PlayButton", "wait 2", "click PlayMenu/PracticeButton", "wait 2", "click OfflinePlay/playGameButton", "wait 3",
                "click RoomLobby/ChampionCardsScrollList/Geralt", "wait 1", "click RoomLobby/startButton", "wait 12");
            IHeroControllable me = PlayerManager.instance.LocalHero;
            Base enemyBase = Object.FindObjectsOfType<Base>().First(b => b.EntityTeam != me.EntityTeam);
            // The same one-hit base kill as in the match-end tests wins the match, and one frame
            // later each win achievement is expected at progress 1.
            enemyBase.Controller.HandleHit(enemyBase.MaxLife * 10f, me, null);
            run.Play("frames 1");

            Assert.Equal(1, Social.Achievements["10_wins"]);
            Assert.Equal(1, Social.Achievements["100_wins_as_a_physical_char"]);
            Assert.Equal(1, Social.Achievements["win_the_game_within_8_minutes"]);
            // The chosen hero counts as a physical character, so the magic-character achievement
            // must not be reported.
            Assert.False(Social.Achievements.ContainsKey("100_wins_as_a_magic_char"));
            Assert.DoesNotContain("Exception", run.Log);
        }
    }
}
