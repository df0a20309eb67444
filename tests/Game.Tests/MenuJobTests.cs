/*
 * Runs the game out of process from program start and checks the out-of-game jobs: logging in, a
 * refused name, menu navigation, the quit popup, the settings and offline mode. Each test passes a
 * fresh step list to GameRun.Play or GameRun.PlayWith and searches the returned log and screen
 * dumps, so the tests share no state.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The out-of-game jobs, from the program's start, as a player drives them.</summary>
    public class MenuJobTests
    {
        /// <summary>
        /// Ends at the main menu after logging in and choosing the veteran option on the tutorial
        /// screen.
        /// </summary>
        static readonly string[] LogIn = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1" };

        [Fact]
        public void ANewPlayerLogsInWithANameAndReachesTheMainMenuWithTheProfileInTheHeader()
        {
            string output = GameRun.Play(GameRun.After(LogIn, "screen"));

            Assert.Contains("Creating user..", output);
            Assert.Contains("Login success", output);
            Assert.Contains("Header/PlayerNameLabel dfLabel Gerald", output);
            Assert.Contains("Header/PlayerLevelLabel dfLabel 1", output);
            Assert.Contains("Header/resourceMain dfLabel 100", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ARefusedNameShowsItsMessageAndTheNextNameKeepsTheSameAccount()
        {
            // A two-letter name is refused; the dialog is closed with its centre button, and a
            // valid name is then entered in the same session.
            string output = GameRun.Play("wait 30", "type Login/textFieldUsernameMobile ab", "click Login/buttonOK", "wait 5", "screen",
                "click Dialog/ButtonCenter", "wait 2", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1", "screen");

            Assert.Contains("Dialog/TextMessage dfLabel The name is too short.", output);
            Assert.Contains("Header/PlayerNameLabel dfLabel Gerald", output);
            // Exactly one "Creating user.." shows the refused attempt created no account of its
            // own.
            Assert.Equal(1, GameRun.Count(output, "Creating user.."));
        }

        [Fact]
        public void MenusOpenAndBackAndEscapeReturnAlongTheStack()
        {
            string output = GameRun.Play(GameRun.After(LogIn, "click NewsMenu/ProfileButton", "wait 1", "screen", "click Navigation/BackButton", "wait 1",
                "click NewsMenu/SettingsButton", "wait 1", "screen", "key Escape", "wait 1", "screen"));

            // The output is cut at each "OutGameCharacterPreview", taken as a screen boundary, so
            // the last piece belongs to the final screen.
            string[] screens = output.Split(new[] { "OutGameCharacterPreview" }, System.StringSplitOptions.None);
            // The profile screen must not also show the play button, which shows the profile
            // replaced the news menu.
            Assert.Contains(screens, s => s.Contains("MainMenu/ProfileMenu dfPanel") && !s.Contains("NewsMenu/PlayButton"));
            Assert.Contains(screens, s => s.Contains("MainMenu/SettingsMenu dfPanel"));
            Assert.Contains("NewsMenu/PlayButton dfButton", screens[screens.Length - 1]);
            Assert.DoesNotContain("MainMenu/SettingsMenu dfPanel", screens[screens.Length - 1]);
        }

        [Fact]
        public void TheQuitPopupsButtonsRunTheirHandlers()
        {
            // Escape opens the quit dialog twice. It is closed once with the right button and once
            // with the left, and only one of the two presses may lead to Application.Quit.
            string output = GameRun.Play(GameRun.After(LogIn, "key Escape", "wait 1", "screen", "click Dialog/ButtonRight", "wait 1", "screen",
                "key Escape", "wait 1", "click Dialog/ButtonLeft", "wait 1", "screen"));

            Assert.Contains("Dialog/TextMessage dfLabel Do you want to quit?", output);
            Assert.Contains("Application.Quit", output);
            Assert.Equal(1, GameRun.Count(output, "Application.Quit"));
        }

        [Fact]
        public void TheSettingsMenuChangesTheMusicVolumeAndTheLanguage()
        {
            // "mouse 25 0" places the pointer so the slider click sets 0.25, and a flag item is
            // picked by its index before the change is applied.
            string output = GameRun.Play(GameRun.After(LogIn, "click NewsMenu/SettingsButton", "wait 1", "mouse 25 0", "click SettingsMenu/musicSlider",
                "click FlagItem(Clone)#2", "click SettingsMenu/ApplyButton", "wait 3", "key Escape", "wait 1",
                "click NewsMenu/SettingsButton", "wait 1", "screen", "key Escape", "wait 1", "key Escape", "wait 1", "screen"));

            Assert.Contains("Language PL loaded", output);
            Assert.Contains("SettingsMenu/musicSlider dfSlider 0.25", output);
            // After the language change, the quit dialog's text is checked in the newly loaded
            // language.
            Assert.Contains("Dialog/TextMessage dfLabel Czy chcesz wyjść?", output);
        }

        [Fact]
        public void WithTheBackendDownTheGameOffersOfflineModeAndReachesTheMainMenu()
        {
            // PlayWith passes a setting that takes the game server down, so login fails and the
            // offline dialog appears instead.
            string output = GameRun.PlayWith("PROGRAM_GAMESERVER=down", "wait 30", "screen", "click Dialog/ButtonCenter", "wait 10", "screen");

            Assert.Contains("Dialog/TextMessage dfLabel No connection. The game starts in offline mode.", output);
            Assert.Contains("NewsMenu/PlayButton dfButton", output);
            Assert.DoesNotContain("Login success", output);
            Assert.DoesNotContain("Exception", output);
        }

    }
}
