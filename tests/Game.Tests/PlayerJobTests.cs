using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The player's jobs in a practice match, from the program's start: the debug console turns the
    /// bots off in the menu; the match starts in touch input, where taps and the HUD's buttons play
    /// Geralt, and the console switches it to the mouse, where the mouse and the keys play him
    /// against the map's towers.
    /// </summary>
    public class PlayerJobTests : IDisposable
    {
        readonly GameSession game;
        readonly string started;
        /// <summary>-1 for West (the bottom of the map), +1 for East.</summary>
        readonly int side;
        bool mouse;

        public PlayerJobTests()
        {
            game = new GameSession("wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1");
            game.Ask(Console("nobots"));
            started = game.Ask(new[] { "click NewsMenu/PlayButton", "wait 2", "click PlayMenu/PracticeButton", "wait 2", "click OfflinePlay/playGameButton",
                "wait 3", "click RoomLobby/ChampionCardsScrollList/Geralt", "wait 1", "click RoomLobby/startButton", "wait 10" });
            side = Hero()[2] < 0 ? -1 : 1;
        }

        public void Dispose()
        {
            game.Dispose();
        }

        /// <summary>
        /// The console opened, the lines typed into it and run, and the console closed.
        /// </summary>
        static string[] Console(params string[] lines)
        {
            return new[] { "key BackQuote" }.Concat(lines.SelectMany(line => new[] { "type Console/CommandLine " + line, "key Return" }))
                .Concat(new[] { "key BackQuote" }).ToArray();
        }

        /// <summary>
        /// The console switches the match's input from touch to the mouse before the players are
        /// unlocked, then the match runs until they are; the console's answer.
        /// </summary>
        string Mouse()
        {
            mouse = true;
            return game.Ask(Console("inputMouse").Concat(new[] { "wait 12" }).ToArray());
        }

        [Fact]
        public void TheConsoleTurnsTheMouseOnAndAClickWalksTheHeroThereWithTheCamera()
        {
            string switched = Mouse();
            double[] start = Hero();
            string console = game.Ask(Console("nextLevel", "AddReagents 1000")) + game.Ask("wait 1");
            Click(3, 2);
            game.Ask("wait 2");

            Assert.Contains("> inputMouse: Input: mouse", switched);
            Assert.Contains("> nextLevel: next level activated", console);
            // The grant is for the developers' own servers: the game's backend refuses it.
            Assert.Contains("Reagents added: False", console);
            Assert.Equal(new[] { start[0] + 3, start[2] + 2 }, new[] { Hero()[0], Hero()[2] }, new Near(0.2));
            double[] camera = Position(game.Ask("objects Main Camera"), "Main Camera");
            Assert.Equal(new[] { Hero()[0], 8.2, Hero()[2] - 5.7 }, camera, new Near(0.2));
            Assert.DoesNotContain("Exception", started + switched + console);
        }

        [Fact]
        public void AClickOnAnEnemyAttacksItAndTheLearnedSkillsCastForTheirCostAndCooldownAndHurtIt()
        {
            Mouse();
            string level = game.Ask(Console("nextlvl")) + game.Ask("screen");
            string upgraded = game.Ask("keydown LeftShift", "key Q", "keyup LeftShift", "click Skill1/PlusButton", "wait 0.5", "screen");
            ApproachTheEnemyTower();
            string attacked = game.Ask("wait 1", "screen");
            string hurt = game.Ask("wait 2", "screen");
            string cast = game.Ask("key Q", "frames 2", "screen");
            string cooldown = game.Ask("key W", "wait 1", "screen");

            Assert.Contains("HudPlayer/level dfLabel 2", level);
            Assert.Contains("HUDSkills/Skill0/PlusButton dfButton", level);
            Assert.Contains("HUDSkills/Skill0/LevelPoint0 dfPanel", upgraded);
            Assert.Contains("HUDSkills/Skill1/LevelPoint0 dfPanel", upgraded);
            Assert.DoesNotContain("PlusButton", upgraded);
            Assert.Contains("HudTarget/TargetName dfLabel Tower", attacked);
            Assert.True(Life(hurt, "HudTarget/TargetLife") < Life(attacked, "HudTarget/TargetLife"));
            Assert.InRange(Life(hurt, "HudPlayer/manaText") - Life(cast, "HudPlayer/manaText"), 39, 40);
            Assert.True(Life(cast, "HudTarget/TargetLife") < Life(hurt, "HudTarget/TargetLife"));
            Assert.Matches("HUDSkills/Skill1/cooldownLabel dfLabel 1[0-2]", cooldown);
            Assert.DoesNotContain("Exception", level + upgraded + attacked + hurt + cast + cooldown);
        }

        [Fact]
        public void ItemsBoughtAtTheVendorAreUsedWithAAndSAndADeadHeroRespawnsHomeAfterItsTimer()
        {
            Mouse();
            double[] spawn = Hero();
            WalkTo(-10, 40 * side);
            string shop = game.Ask("screen");
            string bought = game.Ask("click slotsPanel/GreenHealingPotionNormal", "click HUDShop/buyButton", "click slotsPanel/SmallBomb", "click HUDShop/buyButton", "screen");
            ApproachTheEnemyTower();
            string hit = game.Ask("wait 2", "screen");
            string potion = game.Ask("key A", "frames 2", "screen");
            double[] hero = Hero();
            string bomb = game.Ask("key S", "mouse " + Pointer(-hero[0], 20 * -side - hero[2]), "mousedown 0", "frames 1", "mouseup 0", "wait 1", "screen");
            string dead = WaitFor("HudRespawn/counterLabel", 20);
            string respawned = WaitFor("HudPlayer/hpText dfLabel " + MaxLife(dead) + "/" + MaxLife(dead), 20);

            Assert.Contains("HUDShop/slotsPanel/SmallBomb dfPanel", shop);
            Assert.InRange(Life(shop, "HudPlayer/gold") - Life(bought, "HudPlayer/gold"), 120, 125);
            Assert.Contains("HudConsumables/Consumable0/icon", bought);
            Assert.Contains("HudConsumables/Consumable1/icon", bought);
            Assert.True(Life(hit, "HudPlayer/hpText") < MaxLife(hit));
            Assert.DoesNotContain("Consumable1/icon", bomb);
            Assert.True(Life(bomb, "HudTarget/TargetLife") < Life(hit, "HudTarget/TargetLife"));
            Assert.DoesNotContain("Consumable0/icon", potion);
            Assert.True(Life(potion, "HudPlayer/hpText") > Life(hit, "HudPlayer/hpText"));
            Assert.Contains("HudPlayer/deaths dfLabel 1", dead);
            Assert.Matches("HudRespawn/counterLabel dfLabel [1-8]", dead);
            Assert.DoesNotContain("HudRespawn", respawned);
            Assert.Equal(MaxLife(respawned), Life(respawned, "HudPlayer/hpText"));
            Assert.Equal(new[] { spawn[0], spawn[2] }, new[] { Hero()[0], Hero()[2] }, new Near(0.01));
            Assert.DoesNotContain("Exception", shop + bought + hit + bomb + potion + dead + respawned);
        }

        [Fact]
        public void TeleportTakesTheHeroHomeAfterItsChannelAndMovingCancelsIt()
        {
            Mouse();
            double[] spawn = Hero();
            Click(4, 0);
            game.Ask("wait 2");
            string channel = game.Ask("click teleportButton/iconButton", "wait 1", "screen");
            string home = game.Ask("wait 5", "screen");
            double[] teleported = Hero();
            Click(4, 0);
            game.Ask("wait 2", "click teleportButton/iconButton", "wait 1");
            Click(0, 1);
            string cancelled = game.Ask("wait 6", "screen");

            Assert.Contains("GameLayout/ChannelingHUDItem/ProgressBar", channel);
            Assert.Matches("teleportButton/cooldownLabel dfLabel [1-5]", channel);
            Assert.DoesNotContain("ChannelingHUDItem", home);
            Assert.Equal(new[] { spawn[0], spawn[2] }, new[] { teleported[0], teleported[2] }, new Near(0.01));
            Assert.DoesNotContain("ChannelingHUDItem", cancelled);
            Assert.Equal(new[] { spawn[0] + 4, spawn[2] + 1 }, new[] { Hero()[0], Hero()[2] }, new Near(0.2));
            Assert.DoesNotContain("Exception", channel + home + cancelled);
        }

        [Fact]
        public void InTouchInputATapWalksTheHeroAClickedSkillIsCastOnAnEnemyByATapAndAHeldOneShowsItsTooltip()
        {
            string unlocked = game.Ask("wait 12");
            double[] start = Hero();
            Click(3, 2);
            game.Ask("wait 2");
            double[] walked = Hero();
            string learned = game.Ask("click Skill0/PlusButton", "screen");
            string held = game.Ask("hold HUDSkills/Skill0/SkillButton 1", "screen");
            ApproachTheEnemyTower();
            string attacked = game.Ask("wait 1", "screen");
            game.Ask("click HUDSkills/Skill0/SkillButton");
            Click(-Hero()[0], 20 * -side - Hero()[2]);
            string cast = game.Ask("frames 2", "screen");

            Assert.Equal(new[] { start[0] + 3, start[2] + 2 }, new[] { walked[0], walked[2] }, new Near(0.2));
            Assert.Contains("Setup tooltip", held);
            Assert.DoesNotContain("HUDSkillTooltip", held);
            Assert.Equal(Life(learned, "HudPlayer/manaText"), Life(held, "HudPlayer/manaText"));
            Assert.Contains("HudTarget/TargetName dfLabel Tower", attacked);
            Assert.InRange(Life(attacked, "HudPlayer/manaText") - Life(cast, "HudPlayer/manaText"), 39, 40);
            Assert.DoesNotContain("Exception", started + unlocked + learned + held + attacked + cast);
        }

        // ---- playing with the mouse, or with a finger ----

        double[] Hero()
        {
            return Position(game.Ask("objects Gerald_"), "Gerald_");
        }

        static double[] Position(string output, string name)
        {
            Match position = Regex.Match(output, Regex.Escape(name) + @".* \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)");
            return Enumerable.Range(1, 3).Select(i => double.Parse(position.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>The number a label shows, the first of "n/m".</summary>
        static double Life(string screen, string label)
        {
            return double.Parse(Regex.Match(screen, Regex.Escape(label) + @" dfLabel (-?\d+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        static double MaxLife(string screen)
        {
            return double.Parse(Regex.Match(screen, @"HudPlayer/hpText dfLabel -?\d+/(\d+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The pixel that shows the ground dx, dz from the hero, with the camera on the hero as
        /// CameraController places it (55° down, 10 units back) and a 60° view of 1280x720.
        /// </summary>
        static string Pointer(double dx, double dz)
        {
            double pitch = 55 * Math.PI / 180;
            double depth = (dz + 10 * Math.Cos(pitch)) * Math.Cos(pitch) + 10 * Math.Sin(pitch) * Math.Sin(pitch);
            double up = (dz + 10 * Math.Cos(pitch)) * Math.Sin(pitch) - 10 * Math.Sin(pitch) * Math.Cos(pitch);
            double halfHeight = Math.Tan(Math.PI / 6) * depth;
            return string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}", 640 + dx / (halfHeight * 1280 / 720) * 640, 360 + up / halfHeight * 360);
        }

        /// <summary>
        /// Walks the hero beside the middle lane to 9 units beside the enemy's outer tower, out of
        /// the minions' way and the tower's reach, and sends it to attack the tower.
        /// </summary>
        void ApproachTheEnemyTower()
        {
            WalkTo(9, 20 * -side);
            Click(-Hero()[0], 20 * -side - Hero()[2]);
        }

        /// <summary>
        /// Runs the game a second at a time until the screen shows the text, at most for the
        /// seconds given; the last screen.
        /// </summary>
        string WaitFor(string text, int seconds)
        {
            string screen = "";
            for (int i = 0; i < seconds && !screen.Contains(text); i++)
                screen = game.Ask("wait 1", "screen");
            return screen;
        }

        /// <summary>A click on the ground dx, dz from the hero, or a tap there while the input is touch.</summary>
        void Click(double dx, double dz)
        {
            if (mouse)
                game.Ask("mouse " + Pointer(dx, dz), "mousedown 0", "frames 1", "mouseup 0");
            else
                game.Ask("touchdown 0 " + Pointer(dx, dz), "frames 1", "touchup 0");
        }

        /// <summary>
        /// Walks the hero to the point a click at a time, each as far as the screen shows.
        /// </summary>
        void WalkTo(double x, double z)
        {
            for (int i = 0; i < 20; i++)
            {
                double[] hero = Hero();
                double dx = Math.Max(-7, Math.Min(7, x - hero[0]));
                double dz = Math.Max(-4, Math.Min(10, z - hero[2]));
                if (Math.Abs(x - hero[0]) < 0.5 && Math.Abs(z - hero[2]) < 0.5)
                    return;
                Click(dx, dz);
                game.Ask(string.Format(CultureInfo.InvariantCulture, "wait {0:0.0}", Math.Sqrt(dx * dx + dz * dz) / 4.5 + 0.3));
            }
        }

        class Near : System.Collections.Generic.IEqualityComparer<double>
        {
            readonly double within;

            public Near(double within)
            {
                this.within = within;
            }

            public bool Equals(double a, double b)
            {
                return Math.Abs(a - b) <= within;
            }

            public int GetHashCode(double value)
            {
                return 0;
            }
        }
    }
}
