/*
 * Runs the game out of process from program start with GameRun.Play and checks the practice path:
 * the lobby, the loaded map, and quitting back to the menu. Each test replays ToLobby from scratch
 * and adds its own steps, so no test depends on another. The returned output mixes log lines with
 * "screen" dumps, and the asserts search it for both.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The match path, from the program's start, as a player drives it: a practice game against the map's managers.</summary>
    public class MatchJobTests
    {
        /// <summary>
        /// Logs in, opens the practice menu, starts an offline game and picks a hero, stopping in
        /// the lobby before the start button.
        /// </summary>
        static readonly string[] ToLobby = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1",
            "click NewsMenu/PlayButton", "wait 2", "click PlayMenu/PracticeButton", "wait 2", "click OfflinePlay/playGameButton", "wait 3",
            "click RoomLobby/ChampionCardsScrollList/Geralt", "wait 1" };

        [Fact]
        public void APracticeGameOpensTheRoomLobbyWhereAHeroIsChosen()
        {
            string output = GameRun.Play(GameRun.After(ToLobby, "screen"));

            // The solo match is expected on this map asset, and the lobby must list other hero
            // cards as well as the chosen hero.
            Assert.Contains("Creating Solo Match: 3x3_arena_pvp_cp_10", output);
            Assert.Contains("RoomLobby/ChampionCardsScrollList/Succubus dfButton", output);
            Assert.Contains("RoomLobby/selectedHeroLabel dfLabel Geralt", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void StartingFromTheLobbyLoadsTheMapAndPlaysWithTheHeroOnTheHud()
        {
            // Clicks start and waits 10 seconds for the map, the spawn and the HUD; the HP label
            // is expected at full health, 620/620.
            string output = GameRun.Play(GameRun.After(ToLobby, "click RoomLobby/startButton", "wait 10", "screen"));

            Assert.Contains("Loading level 3x3_arena_pvp_cp_10", output);
            Assert.Contains("SpawnHeroForPlayer(Gerald)", output);
            Assert.Contains("Game started", output);
            Assert.Contains("GameLayout/HudPlayer/hpText dfLabel 620/620", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void QuittingFromTheHudReturnsToTheMainMenu()
        {
            string output = GameRun.Play(GameRun.After(ToLobby, "click RoomLobby/startButton", "wait 10", "click HUDMiniMap/SettingsButton", "wait 1",
                "click HUDOptions/QuitButton", "wait 1", "click Dialog/ButtonLeft", "wait 5", "screen"));

            // Only the output from the first load of goToMain onward is searched. If that line is
            // missing, IndexOf returns -1 and Substring throws, which fails the test.
            string afterQuit = output.Substring(output.IndexOf("Loading level goToMain"));
            Assert.Contains("NewsMenu/PlayButton dfButton", afterQuit);
            Assert.Contains("Header/PlayerNameLabel dfLabel Gerald", afterQuit);
            Assert.DoesNotContain("GameLayout/", afterQuit);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
