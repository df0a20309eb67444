/*
 * Drives the game through scripted command lists for logging in, choosing beginner or veteran,
 * starting practice and quitting, then checks the printed screens and the tutorial steps. Two
 * tests run the whole script through GameRun.Play and split its output at match-creation messages,
 * checking each stretch on its own. The other two use an InProcessRun, so they can call game
 * singletons between batches of commands and read TutorialManager's step lists. The static arrays
 * are shared prefixes that GameRun.After combines into longer scripts.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial, from the program's start: the first run's choice starts the tutorial match,
    /// whose hints show in turn as their events happen, and a hint closed for good is not shown
    /// again.
    /// </summary>
    public class TutorialJobTests
    {
        static readonly string[] LogIn = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10" };

        static readonly string[] Practice = { "click NewsMenu/PlayButton", "wait 2", "click PlayMenu/PracticeButton", "wait 2",
            "click OfflinePlay/playGameButton", "wait 3" };

        /// <summary>
        /// Opens the settings, picks quit and confirms with the dialog's left button.
        /// </summary>
        static readonly string[] Quit = { "click HUDMiniMap/SettingsButton", "wait 1", "click HUDOptions/QuitButton", "wait 1", "click Dialog/ButtonLeft", "wait 5" };

        /// <summary>
        /// Reduces the steps to their class names, so the assertions compare both which steps exist
        /// and their order.
        /// </summary>
        static string[] Steps(System.Collections.Generic.List<Tutorial> steps)
        {
            return steps.Select(step => step.GetType().Name).ToArray();
        }

        [Fact]
        public void TheFirstRunOffersTheTutorialWhoseMatchShowsTheWelcomeThenTheSkillPointThenHowToAimThenWhereToWalkOnceAButtonIsHeld()
        {
            // The first "screen" comes before the tutorial choice is made; each later one follows
            // one more step of the tutorial match.
            string output = GameRun.Play(GameRun.After(LogIn, "screen", "click Tutorial/beginnerButton", "wait 8", "screen", "wait 12", "screen",
                "click HUDSkills/Skill0/PlusButton", "wait 4", "screen", "hold HUDSkills/Skill0/SkillButton 1", "wait 2", "screen"));

            // Everything before the tutorial match is created is the first-run choice. After it,
            // splitting at each printed TutorialDialog panel puts the loading text in match[0] and
            // the text after the n-th dialog in match[n]. This relies on each screen printing the
            // dialog once.
            string choice = output.Substring(0, output.IndexOf("Creating Tutorial Match"));
            string[] match = output.Substring(output.IndexOf("Creating Tutorial Match")).Split(new[] { "CommonLayout/TutorialDialog dfPanel" }, StringSplitOptions.None);
            Assert.Contains("Tutorial/beginnerButton dfButton", choice);
            Assert.DoesNotContain("NewsMenu/PlayButton", choice);
            Assert.Contains("Loading level 3x3_arena_pvp_cp_10", match[0]);
            Assert.Contains("textMessage dfLabel Welcome to the arena!", match[1]);
            Assert.Contains("textMessage dfLabel You have a skill point.", match[2]);
            Assert.Contains("HUDSkills/Skill0/plusTutorialSupport dfPanel", match[2]);
            Assert.Contains("textMessage dfLabel Hold a skill's button to aim it", match[3]);
            Assert.DoesNotContain("You have a skill point.", match[3]);
            Assert.Contains("textMessage dfLabel Click the ground to walk there.", match[4]);
            Assert.DoesNotContain("Hold a skill's button", match[4]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void WithAPadTheTutorialMatchEndsWithTheFirstCombatsMessage()
        {
            // Returns at once when InProcessRun.Elsewhere reports true for this instance.
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(GameRun.After(LogIn, "click Tutorial/beginnerButton", "wait 8", "axis LEFTX 0", "wait 1"));
            // Ends the match straight away with the local hero's team as winner; the screen one
            // frame later shows the message that follows the first combat.
            Assets.game.GameManager.instance.ShowWinner(Assets._Manager.PlayerManager.instance.LocalHeroTeam);
            string end = run.Play("frames 1", "screen");

            Assert.Contains("textMessage dfLabel The battle gave you experience.", end);
            Assert.DoesNotContain("Welcome to the arena!", end);
        }

        [Fact]
        public void AHintClosedForGoodIsNotShownInTheNextGamesLobby()
        {
            // Logs in, takes the veteran path into practice, closes the lobby hint for good, plays
            // a match as Geralt, quits, enters practice again and prints that lobby.
            string output = GameRun.Play(GameRun.After(LogIn, GameRun.After(GameRun.After(new[] { "click Tutorial/veteranButton", "wait 1" }, Practice),
                GameRun.After(new[] { "screen", "click TutorialDialog/CloseDontShowButton", "wait 1", "click RoomLobby/ChampionCardsScrollList/Geralt", "wait 1",
                "click RoomLobby/startButton", "wait 10" }, GameRun.After(Quit, GameRun.After(Practice, "screen"))))));

            string[] lobbies = output.Split(new[] { "Creating Solo Match" }, StringSplitOptions.None);
            // Two created matches split the output into three parts: before the first, from the
            // first lobby through the quit, and the second lobby.
            Assert.Equal(3, lobbies.Length);
            Assert.Contains("TutorialDialog/Medium/textMessage dfLabel Pick your hero for the match.", lobbies[1]);
            // Loading goToMain inside the first part shows that the quit happened before the
            // second lobby.
            Assert.Contains("Loading level goToMain", lobbies[1]);
            Assert.Contains("RoomLobby/startButton", lobbies[2]);
            Assert.DoesNotContain("Pick your hero", lobbies[2]);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>
        /// The steps a match builds: those of the tutorial mode only in the tutorial, every one of
        /// them there in the manager's order even if closed for good before, and outside it only
        /// those not closed for good.
        /// </summary>
        [Fact]
        public void TheTutorialBuildsEveryStepInOrderAndAPracticeMatchOnlyThoseNotClosedForGood()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            // Marks two steps as closed for good before the run starts.
            PlayerPrefs.SetString(TutorialManager.playerPrefName, ";TutorialOnDeath;TutorialRoomLobby;");
            var run = new InProcessRun();
            run.Play(GameRun.After(LogIn, GameRun.After(new[] { "click Tutorial/veteranButton", "wait 1" }, Practice)));
            string[] menu = Steps(TutorialManager.instance.CurrentLevelLoadTutorials);
            run.Play("click RoomLobby/ChampionCardsScrollList/Geralt", "wait 1", "click RoomLobby/startButton", "wait 20");
            // Read once the practice match has run for 20 seconds; the assertion below expects
            // this list to be empty.
            string[] practice = Steps(TutorialManager.instance.CurrentGameStartTutorials);
            run.Play(Quit);
            // Starts the tutorial match directly on the menu's singleton rather than through a
            // scripted click.
            _GUI._Daikon.Menu.UITutorial.instance.PlayTutorial();
            run.Play("wait 10");

            Assert.Equal(new[] { "TutorialCharacterSkills", "TutorialCharacterProfile", "TutorialCharacterInventory", "TutorialCharacterProfileSelection" }, menu);
            Assert.Empty(practice);
            // TutorialOnDeath is listed even though the preferences mark it closed, because the
            // tutorial match builds every one of its steps.
            Assert.Equal(new[] { "TutorialOnGameStart", "TutorialOnGameUnlock", "TutorialOnSkillUpgrade", "TutorialOnTooltipSkillHide", "TutorialOnNearConquest",
                "TutorialOnAfterConquesting", "TutorialOnTooltipPointsHide", "TutorialOnTooltipMapHide", "TutorialOnNearEnemy", "TutorialOnBattleEnd", "TutorialOnDeath",
                "TutorialInGameShopBuy", "TutorialOnGameEnd" }, Steps(TutorialManager.instance.CurrentGameStartTutorials));
            Assert.DoesNotContain("Exception", run.Log);
        }
}
}
