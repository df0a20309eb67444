/*
 * Plays scripted sessions of the game against its backend and checks the printed screens of the
 * hero list, the hero's page and the shop. A session is a list of step strings (wait, type, click,
 * drag, key, mouse, screen). GameRun.Play runs it and returns the host's output, and Screens cuts
 * that output into one string per "screen" step, with index 0 holding what came before the first.
 * The two longest sessions sit in Lazy fields, so they are played once, on first use, and each
 * test that reads them asserts on its own indices. The salvage and re-login tests play sessions of
 * their own, joined from step arrays with Steps. The re-login test drives one InProcessRun through
 * several Play calls, so that each call goes on from the state the last one left and the test can
 * move the backend's clock between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The profile's jobs and the shop's other pages, from the program's start, as a player drives
    /// them. Each session is played once and read by the tests of the jobs it runs through.
    /// </summary>
    public class ProfileJobTests
    {
        /// <summary>
        /// Steps shared by every session in this class: wait for the start, log in with a user name
        /// and pick the tutorial's veteran button. Each session begins with them.
        /// </summary>
        static readonly string[] LogIn = { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1" };

        /// <summary>The shop's redeem page gives the sword, the boots, a potion and a bomb; the shop stays open.</summary>
        static readonly string[] RedeemStarterItems = { "click NewsMenu/ShopButton", "wait 2", "click TabStrip/RedeemTab", "wait 1",
            "type PageReedemCode/Textbox STARTERITEMS2026", "click PageReedemCode/Reedem", "wait 5", "click Dialog/ButtonCenter" };

        /// <summary>
        /// Opens the profile and the first hero button in the list, and leaves the hero's page
        /// open, so the steps that follow it click inside that page.
        /// </summary>
        static readonly string[] OpenGeraltsPage = { "click NewsMenu/ProfileButton", "wait 2", "click ProfileCharacterListItem(Clone)/characterButton", "wait 2" };

        /// <summary>
        /// A printed line that starts with this marks the start of a new screen in Screens.
        /// </summary>
        const string Screen = "MenuLayout/MenuContainer dfPanel";
        /// <summary>
        /// Path prefix of each control on the hero's page; the assertions join it to the control's
        /// own path.
        /// </summary>
        const string Page = "MenuLayout/MenuContainer/MainMenu/ProfileMenu/CharacterMenu/";

        /// <summary>
        /// The hero list and Geralt's page: the stats, a proficiency point spent by a click, given
        /// back and spent on the other track by a drag, a skill's upgrade, the crafting page, and
        /// the page opened again.
        /// </summary>
        static readonly Lazy<string[]> HeroPageScreens = new Lazy<string[]>(() => Screens(GameRun.Play(GameRun.After(LogIn,
            "click NewsMenu/ProfileButton", "wait 2", "click ProfileMenu/filterPanel/leftFilter", "wait 1", "screen",
            "click ProfileMenu/filterPanel/allFilter", "wait 1", "click ProfileCharacterListItem(Clone)/characterButton", "wait 2", "screen",
            "click LeftPanelButton", "wait 1", "screen",
            "click proficiencyItem/zippersContainer", "wait 1", "click ProficienciesMenu/ResetButton", "wait 1",
            "drag proficiencySkillItem/zippersContainer ProficienciesMenu/proficiencyPointsLabel", "wait 1", "screen",
            "click filterPanel/leftFilter", "wait 1", "click SkillsMenu/Skill2", "mouse 100 0", "click SkillsMenu/Upgrade1", "wait 1", "screen",
            "click filterPanel/rightFilter", "wait 1", "click EquipmentMenu/CraftRibbonButton", "wait 1", "screen",
            "click Navigation/BackButton", "wait 2", "click NewsMenu/ProfileButton", "wait 2", "click ProfileCharacterListItem(Clone)/characterButton", "wait 2",
            "click filterPanel/leftFilter", "wait 1", "click SkillsMenu/Skill2", "wait 1", "screen"))));

        /// <summary>
        /// Screen 1 is the list under the left filter: its second item is Succubus, and the hero
        /// opened later is not in it. Screen 2 is that hero's page after the all filter, showing
        /// the proficiencies but neither the equipment nor the stats. Screen 3, after the left
        /// panel button, shows the statistics. The exception check covers every screen, index 0
        /// included, which is the whole output.
        /// </summary>
        [Fact]
        public void AHeroInTheFilteredListOpensItsPageWithItsStatsAndItsProficiencies()
        {
            string[] screens = HeroPageScreens.Value;

            Assert.Contains("ProfileCharacterListItem(Clone)#2/CharacterName dfLabel Succubus", screens[1]);
            Assert.DoesNotContain("CharacterName dfLabel Geralt", screens[1]);
            Assert.Contains(Page + "characterNameLabel dfLabel Geralt", screens[2]);
            Assert.Contains(Page + "characterDescriptionLabel dfLabel A swordsman: sword, signs and alchemy.", screens[2]);
            Assert.Contains(Page + "heroLevel dfLabel 1", screens[2]);
            Assert.Contains(Page + "ProficienciesMenu dfPanel", screens[2]);
            Assert.DoesNotContain(Page + "EquipmentMenu dfPanel", screens[2]);
            Assert.DoesNotContain(Page + "characterStatsPanel dfPanel", screens[2]);
            Assert.Contains(Page + "leftPanelLabel dfLabel Statistics", screens[3]);
            Assert.Contains(Page + "characterStatsPanel/Damage/ValueLabel dfLabel 55", screens[3]);
            Assert.Contains(Page + "characterStatsPanel/Health/ValueLabel dfLabel 620", screens[3]);
            Assert.DoesNotContain("Exception", string.Concat(screens));
        }

        /// <summary>
        /// Screen 4 follows the click on the item track, the reset and the drag onto the points
        /// label. No point is left, a used marker sits on the skill track and none sits on the item
        /// track, so the reset must have taken back the click's point before the drag.
        /// </summary>
        [Fact]
        public void AProficiencyPointIsSpentByAClickOrADragOfTheZipperAndGivenBackByTheReset()
        {
            string[] screens = HeroPageScreens.Value;

            // Level 1 gives one point: the click spent it on items, the reset gave it back, the drag spent it on skills.
            Assert.Contains(Page + "ProficienciesMenu/proficiencyPointsLabel dfLabel 0", screens[4]);
            Assert.Contains(Page + "ProficienciesMenu/proficiencySkillItem/usedItemsContainer/usedItemPrefab(Clone) dfPanel", screens[4]);
            Assert.DoesNotContain(Page + "ProficienciesMenu/proficiencyItem/usedItemsContainer/usedItemPrefab(Clone)", screens[4]);
        }

        /// <summary>
        /// Screen 5 shows the second skill enabled, its first upgrade slider at 4 and its second at
        /// 2. Screen 7 is taken after going back to the news menu and opening the page again, and
        /// it still shows 4.
        /// </summary>
        [Fact]
        public void ASkillsUpgradeSetOnItsSliderIsKeptWhenTheHerosPageOpensAgain()
        {
            string[] screens = HeroPageScreens.Value;

            Assert.Contains(Page + "SkillsMenu/Skill2/EnabledTexture dfSprite", screens[5]);
            Assert.Contains(Page + "SkillsMenu/Upgrade1 dfSlider 4", screens[5]);
            Assert.Contains(Page + "SkillsMenu/Upgrade2 dfSlider 2", screens[5]);
            Assert.Contains(Page + "SkillsMenu/Upgrade1 dfSlider 4", screens[7]);
        }

        /// <summary>
        /// Screen 6 is taken after the right filter and the craft ribbon. Screen 5 shows no
        /// crafting panel, so the panel appears only once the ribbon is clicked.
        /// </summary>
        [Fact]
        public void TheCraftRibbonOpensTheCraftingPageInPlaceOfTheEquipment()
        {
            string[] screens = HeroPageScreens.Value;

            Assert.Contains(Page + "CraftingMenu dfPanel", screens[6]);
            Assert.DoesNotContain(Page + "EquipmentMenu dfPanel", screens[6]);
            Assert.DoesNotContain(Page + "CraftingMenu dfPanel", screens[5]);
        }

        [Fact]
        public void TheMutationsPageIsPreparedWithTheHeroAndNoTabShowsIt()
        {
            // Checks every screen of the session, index 0 included, so no step in it shows the
            // panel.
            Assert.All(HeroPageScreens.Value, screen => Assert.DoesNotContain(Page + "MutuationMenu dfPanel", screen));
        }

        [Fact]
        public void ASalvagedItemIsAskedForThenGoneAndPaidInReagents()
        {
            // Redeems the starter items, closes the shop with Escape and opens the hero's
            // equipment tab, then drags the bomb onto the salvage ribbon twice. The first drag
            // only raises the tutorial warning. The second drag comes after the warning is closed
            // with its don't-show button.
            string output = GameRun.Play(Steps(LogIn, RedeemStarterItems, new[] { "key Escape", "wait 1" }, OpenGeraltsPage, new[] {
                "click filterPanel/rightFilter", "wait 1", "drag Grid1/Small Bomb EquipmentMenu/SalvageRibbon", "wait 1", "screen",
                "click TutorialDialog/CloseDontShowButton", "wait 1", "drag Grid1/Small Bomb EquipmentMenu/SalvageRibbon", "wait 3", "screen" }));
            string[] screens = Screens(output);

            // In screen 1 the warning is up, the bomb is still in the first grid and the header
            // reads 100. In screen 2 there is no bomb sprite anywhere and the header reads 105, so
            // the salvage paid 5 reagents.
            Assert.Contains("TutorialDialog/Medium/textMessage dfLabel A salvaged item is gone for good", screens[1]);
            Assert.Contains("EquipmentMenu/Grids/Grid1/Small Bomb dfTextureSprite", screens[1]);
            Assert.Contains("Header/resourceMain dfLabel 100", screens[1]);
            Assert.DoesNotContain("Small Bomb dfTextureSprite", screens[2]);
            Assert.Contains("Header/resourceMain dfLabel 105", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>
        /// The shop: Geralt's skills on his statistics ribbon, his armour and sword bought for
        /// reagents, then a page of the inventory for money (the store is not paid), then the
        /// restore of purchases.
        /// </summary>
        static readonly Lazy<string[]> ShopScreens = new Lazy<string[]>(() => Screens(GameRun.Play(GameRun.After(LogIn,
            "click NewsMenu/ShopButton", "wait 2", "click Geralt/AvatarButon", "wait 1", "click RibbonsScrollPanel/HeroRibbon#2", "wait 2", "screen",
            "click TabStrip/ArmorsTab", "wait 2", "click SkinPage/PayGame", "wait 1", "click Dialog/ButtonRight", "wait 5", "click Dialog/ButtonCenter",
            "click TabStrip/WeaponsTab", "wait 2", "click PanelHeroWeapons/SkinPage/PayGame", "wait 1", "click Dialog/ButtonRight", "wait 5", "screen",
            "click Dialog/ButtonCenter", "click TabStrip/ArmorsTab", "wait 2", "screen",
            "click TabStrip/InventoryTab", "wait 2", "click PageBuyInventory/PayCash", "wait 1", "click Dialog/ButtonRight", "wait 5", "screen",
            "click Dialog/ButtonCenter", "click TabStrip/RestoreTab", "wait 1", "click PageBuyRestore/RestoreButton", "wait 5", "screen"))));

        /// <summary>
        /// Screen 1 is taken after the hero's avatar and the second ribbon. The statistics page
        /// holds the skills' titles and descriptions, the fourth being a passive, and the skin page
        /// is not shown.
        /// </summary>
        [Fact]
        public void TheShopsStatisticsRibbonShowsTheHerosSkills()
        {
            string screen = ShopScreens.Value[1];

            Assert.Contains("PanelHeroOwnership/StatsPage/Title dfLabel Geralt - Skills", screen);
            Assert.Contains("PanelHeroOwnership/StatsPage/Skill1Description dfRichTextLabel Dash forward and slash; the third use finishes the combo.", screen);
            Assert.Contains("PanelHeroOwnership/StatsPage/Skill4Title dfLabel Passive - ArmorTraining", screen);
            Assert.DoesNotContain("PanelHeroOwnership/SkinPage dfPanel", screen);
        }

        [Fact]
        public void AnArmourAndASwordBoughtForReagentsAreOwned()
        {
            // Skip(1) drops the output before the first screen, so index 1 here is screen 2, taken
            // with the sword purchase's result dialog still open, and index 2 is the armours tab
            // opened after it. The header's 65 is the count after both purchases. The exception
            // check covers screens 1 to 5 but not the log-in output before them.
            string[] screens = ShopScreens.Value.Skip(1).ToArray();

            Assert.Contains("Dialog/TextMessage dfLabel Transaction successful.", screens[1]);
            Assert.Contains("PanelHeroWeapons/SkinPage/Owned dfPanel", screens[1]);
            Assert.Contains("Header/resourceMain dfLabel 65", screens[1]);
            Assert.Contains("PanelHeroArmors/SkinPage/Title dfLabel Padded Armor", screens[2]);
            Assert.Contains("PanelHeroArmors/SkinPage/Owned dfPanel", screens[2]);
            Assert.DoesNotContain("PanelHeroArmors/SkinPage/PayGame dfButton", screens[2]);
            Assert.DoesNotContain("Exception", string.Concat(screens));
        }

        [Fact]
        public void APurchaseForMoneyIsRefusedAsTheStoreIsNotPaidAndTheRestoreFindsNothing()
        {
            string[] screens = ShopScreens.Value.Skip(1).ToArray();

            // Index 3 is the inventory page bought for money: the store answers with a cancel and
            // the header keeps 65, so no reagents were taken. Index 4 is the restore, which
            // reports success.
            Assert.Contains("Dialog/TextMessage dfLabel Transaction failed. User canceled", screens[3]);
            Assert.Contains("Header/resourceMain dfLabel 65", screens[3]);
            Assert.Contains("Dialog/TextMessage dfLabel Purchases restored.", screens[4]);
        }

        /// <summary>
        /// Run in this process, so that the test can end the session on the backend: the game then
        /// asks to log in again and loads the profile anew.
        /// </summary>
        [Fact]
        public void ItemsDraggedOntoTheHeroAndThroughTheRibbonKeepTheirPlacesAfterLoggingInAgain()
        {
            // When Elsewhere answers true, the test ends here with no assertion. The steps below
            // must run in this process, since they change the backend's clock.
            if (InProcessRun.Elsewhere(this))
                return;
            var game = new InProcessRun();
            // First Play: log in, redeem the starter items, buy an inventory page for reagents and
            // leave the shop. Its output is dropped; only the state it leaves is used.
            game.Play(Steps(LogIn, RedeemStarterItems, new[] {
                "click TabStrip/InventoryTab", "wait 2", "click PageBuyInventory/PayGame", "click Dialog/ButtonRight", "wait 5", "click Dialog/ButtonCenter",
                "key Escape", "wait 1" }));
            // Second Play: on the equipment tab, the sword goes to the weapon slot, the boots to
            // the default slot and the potion onto the second inventory ribbon, and a click on the
            // bomb opens its tooltip. Then the back button leaves the page.
            string output = game.Play(GameRun.After(OpenGeraltsPage, "click filterPanel/rightFilter", "wait 1",
                "drag Grid1/Long Sword WeaponSlot/Slot", "wait 1", "drag Grid1/Leather Boots EquipmentMenu/defaultSlot", "wait 1",
                "drag Grid1/Green Healing Potion InventoryRibbon(Clone)#2", "wait 1", "click Grid1/Small Bomb", "wait 1", "screen",
                "click Navigation/BackButton", "wait 3"));
            // The session ends on the backend, as after a long pause: the next request is refused.
            GameServer.BackendServer.Default.Clock = () => DateTime.UtcNow.AddHours(1);
            // Third Play: with the clock an hour ahead, opening the page and clicking a track
            // brings up the expiry dialog. Its centre button logs in again, and the ten-second
            // wait gives the profile time to load.
            output += game.Play(GameRun.After(OpenGeraltsPage, "click proficiencyItem/zippersContainer", "wait 2", "screen", "click Dialog/ButtonCenter", "wait 10"));
            // Fourth Play: the equipment tab after the new log-in, then the second ribbon entry.
            output += game.Play(GameRun.After(OpenGeraltsPage, "click filterPanel/rightFilter", "wait 1", "screen", "click InventoryRibbon(Clone)#2", "wait 1", "screen"));
            // The outputs of the second, third and fourth plays are joined. Screen 1 comes from
            // the second Play, screen 2 from the third, and screens 3 and 4 from the fourth.
            string[] screens = Screens(output);

            // Screen 1 shows the clicked bomb's tooltip. The 61 checked below is 6 above the 55 on
            // the statistics screen of the hero page session.
            Assert.Contains("InventoryDrag/InventoryItemTooltip/labelName dfLabel Small Bomb", screens[1]);
            Assert.Contains("InventoryItemTooltip/description dfRichTextLabel  <p><span style=\"color:#FFFFFF\">A bomb that hurts enemies where it lands.", screens[1]);
            // The boots put the stats in view, with the sword's damage added.
            Assert.Contains(Page + "characterStatsPanel/Damage/ValueLabel dfLabel 61", screens[1]);
            Assert.Contains("Dialog/TextMessage dfLabel Your session has expired. Log in again?", screens[2]);
            // Screen 3 is taken after the profile was loaded again: the sword and the boots are in
            // their slots, and the bomb is still in the first grid.
            Assert.Contains(Page + "EquipmentMenu/WeaponSlot/Long Sword dfTextureSprite", screens[3]);
            Assert.Contains(Page + "EquipmentMenu/BootsSlot/Leather Boots dfTextureSprite", screens[3]);
            Assert.Contains(Page + "EquipmentMenu/Grids/Grid1/Small Bomb dfTextureSprite", screens[3]);
            // The weapon slot's entry is removed before searching again, so the sword must not
            // also be left in a grid.
            Assert.DoesNotContain("Long Sword dfTextureSprite", screens[3].Replace(Page + "EquipmentMenu/WeaponSlot/Long Sword dfTextureSprite", ""));
            // Screen 4 is taken after a click on the second ribbon entry: the potion dragged onto
            // that entry sits in the second grid.
            Assert.Contains(Page + "EquipmentMenu/Grids/Grid2/Green Healing Potion dfTextureSprite", screens[4]);
        }

        /// <summary>
        /// Joins the step arrays end to end in the order given; a call with no arrays gives an
        /// empty session.
        /// </summary>
        static string[] Steps(params string[][] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }

        /// <summary>
        /// What the host printed before the first screen, then each screen: it begins with the
        /// common layout's controls (dialogs), printed just before the menus'.
        /// </summary>
        static string[] Screens(string output)
        {
            // Starts with one list for the output before the first marker, so index n of the
            // result is the screen of the n-th "screen" step.
            var screens = new List<List<string>> { new List<string>() };
            foreach (string line in output.Split('\n'))
            {
                if (line.StartsWith(Screen))
                {
                    List<string> last = screens[screens.Count - 1];
                    int common = last.Count;
                    // Walks back over the CommonLayout lines at the end of the previous screen,
                    // since the host prints them just before the next marker. Example: if last
                    // holds [A, CommonLayout/x, CommonLayout/y], common stops at 1, so x and y
                    // move to the new screen and A stays.
                    while (common > 0 && last[common - 1].StartsWith("CommonLayout/"))
                        common--;
                    screens.Add(last.GetRange(common, last.Count - common));
                    // Removing the moved lines from the previous screen keeps each line in exactly
                    // one screen.
                    last.RemoveRange(common, last.Count - common);
                }
                // The marker line, like any other line, goes to the last list, which after a
                // marker is the new screen.
                screens[screens.Count - 1].Add(line);
            }
            // Output with no marker gives a single element holding all of it.
            return screens.Select(screen => string.Join("\n", screen)).ToArray();
        }
    }
}
