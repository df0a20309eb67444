/*
 * Runs the whole program through GameRun.Play and checks its log: the boot loads the cached main
 * level, builds the menu and fills the login name, and no exception is logged.
 */
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void TheStartUpdatesLoadsMainAndReachesTheLoginMenu()
        {
            string output = GameRun.Play("wait 30", "screen");

            Assert.Contains("1 files in cache, loading main", output);
            Assert.Contains("Loading level main", output);
            Assert.Contains("Menu Layout Created", output);
            Assert.Contains("MenuLayout/MenuContainer/Login/textFieldUsernameMobile dfTextbox Player", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
