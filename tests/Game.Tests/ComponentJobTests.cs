/*
 * The GameSession logs in, picks the veteran tutorial and opens the play menu before the test
 * begins. Ask then sends more commands to the same running game and returns their output, so
 * before and after are screens of one session.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs of the menu and HUD parts that only their callers name, from the program's start.
    /// </summary>
    public class ComponentJobTests
    {
        [Fact]
        public void APracticeOptionButtonChoosesTheBotsDifficultyAndAloneShowsItsCircle()
        {
            using (var game = new GameSession("wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1",
                "click NewsMenu/PlayButton", "wait 2"))
            {
                // Easy is the marked option at first. Choosing Hard logs the difficulty and moves
                // the circle sprite to Hard alone.
                string before = game.Ask("click PlayMenu/PracticeButton", "wait 2", "screen");
                string after = game.Ask("click optionsContainer/HardBots", "wait 1", "screen");

                Assert.Contains("optionsContainer/EasyBots/circleSprite", before);
                Assert.Contains("Bots difficulty: Hard", after);
                Assert.Contains("optionsContainer/HardBots/circleSprite", after);
                Assert.DoesNotContain("optionsContainer/EasyBots/circleSprite", after);
                Assert.DoesNotContain("Exception", before + after);
            }
        }
    }
}
