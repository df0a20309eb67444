/*
 * Plays short sessions from log-in to the shop and checks the host's printed output: the shop's
 * first page, the way back from the friends menu, a hero bought for reagents, and a code redeemed
 * twice. Each test plays its own session, adding steps after the shared prefix with GameRun.After,
 * and asserts on the whole output rather than on single screens.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The shop's jobs, from the program's start, as a player drives them.</summary>
    public class ShopJobTests
    {
        /// <summary>
        /// Every test here starts from these steps, which end with the shop open.
        /// </summary>
        static readonly string[] LogInAndOpenTheShop = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1",
            "click NewsMenu/ShopButton", "wait 2" };

        [Fact]
        public void TheShopButtonOpensTheShopAtTheHeroesTabWithAButtonForEachAvailableHero()
        {
            string output = GameRun.Play(GameRun.After(LogInAndOpenTheShop, "screen"));

            Assert.Contains("ShopMenu/TabPages/PanelHeroOwnership/SkinPage/Title dfLabel Letho of Gulet", output);
            Assert.Contains("ChampionScrollPanel/Geralt/AvatarButon dfButton", output);
            Assert.Contains("ChampionScrollPanel/Succubus/AvatarButon dfButton", output);
            Assert.DoesNotContain("NewsMenu/PlayButton", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheBackButtonFromTheFriendsMenuShowsTheShopAgain()
        {
            // Opens the friends menu over the shop and leaves it with the back button.
            string output = GameRun.Play(GameRun.After(LogInAndOpenTheShop, "click MiniFriendsMenu/ShowMiniFriendsButton", "click ShowFriendsMenuButton", "wait 1",
                "click Navigation/BackButton", "wait 2", "screen"));

            Assert.Contains("ShopMenu/TabStrip/HeroesTab dfButton", output);
            Assert.DoesNotContain("MainMenu/FriendsMenu dfPanel", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void BuyingAHeroForReagentsTakesTheReagentsOnTheServerAndUnlocksTheHero()
        {
            // The hero's page shows the price before the purchase is confirmed with the dialog's
            // right button. The redeem that follows reads the header back after the server is
            // asked again.
            string output = GameRun.Play(GameRun.After(LogInAndOpenTheShop, "click Succubus/AvatarButon", "wait 1", "screen",
                "click SkinPage/PayGame", "wait 1", "click Dialog/ButtonRight", "wait 5", "screen", "click Dialog/ButtonCenter",
                // A code's reagents come on top of what the server holds, so the header then shows the server's count.
                "click TabStrip/RedeemTab", "wait 1", "type PageReedemCode/Textbox FREEREAGENTS2026", "click PageReedemCode/Reedem", "wait 5", "screen"));

            Assert.Contains("PanelHeroOwnership/SkinPage/PayGame/Label dfLabel 50 ", output);
            Assert.Contains("Dialog/TextMessage dfLabel Transaction successful.", output);
            Assert.Contains("PanelHeroOwnership/SkinPage/Owned dfPanel", output);
            // 75 fits a start of 100, less the hero's 50, plus 25 from the code; 25 is the step
            // from 125 to the 150 that the redeem test rules out.
            Assert.Contains("Header/resourceMain dfLabel 75", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ACodeIsRedeemedOnceAndAnsweredAsUsedTheSecondTime()
        {
            // Enters the code in lower case, then again with dashes. The second entry is answered
            // as used, so both forms count as one code.
            string output = GameRun.Play(GameRun.After(LogInAndOpenTheShop, "click TabStrip/RedeemTab", "wait 1",
                "type PageReedemCode/Textbox freereagents2026", "click PageReedemCode/Reedem", "wait 5", "screen", "click Dialog/ButtonCenter",
                "type PageReedemCode/Textbox FREE-REAG-ENTS-2026", "click PageReedemCode/Reedem", "wait 5", "screen"));

            Assert.Contains("PageReedemCode/Textbox dfTextbox FREE-REAG-ENTS-2026", output);
            Assert.Contains("Dialog/TextMessage dfLabel The code has been redeemed.", output);
            // 125 after the first redeem, and no 150 anywhere, show that the second try added
            // nothing.
            Assert.Contains("Header/resourceMain dfLabel 125", output);
            Assert.Contains("The code has already been used.", output);
            Assert.DoesNotContain("Header/resourceMain dfLabel 150", output);
        }
    }
}
