/*
 * Plays practice matches against bots from the program's start, each test in a fresh load through
 * InProcessRun.Elsewhere. Practice builds the UI commands that log in, choose a map and
 * difficulty, and start the match. Duel narrows the match to the local hero and one enemy by
 * stopping the bots and deactivating the other heroes. Minions turns the output of the objects
 * command into positions. Tests then place heroes through FixedPosition, deal damage through
 * Controller.HandleHit and advance time with wait or frames before checking entities, rewards and
 * the log.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _GUI._Daikon.HUD;
using Assets._AI.Controller.BasicEntity;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controllable.Tower;
using Assets._Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The map's world in a practice match with bots, from the program's start: minion waves,
    /// towers, conquest points and the teleports to them, kill rewards and the bots, and the
    /// rules they rest on.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// The button for the map is clicked only when a map is given; the difficulty button's name
        /// is the difficulty followed by Bots, for example MediumBots.
        /// </summary>
        static string[] Practice(string difficulty, string map = null)
        {
            var commands = new List<string> { "wait 30", "type Login/textFieldUsernameMobile Gerald", "click Login/buttonOK", "wait 10", "click Tutorial/veteranButton", "wait 1",
                "click NewsMenu/PlayButton", "wait 2", "click PlayMenu/PracticeButton", "wait 2" };
            if (map != null)
                commands.AddRange(new[] { "click MapsContainer/" + map + "/Button", "wait 1" });
            commands.AddRange(new[] { "click optionsContainer/" + difficulty + "Bots", "click OfflinePlay/playGameButton", "wait 3",
                "click RoomLobby/ChampionCardsScrollList/Geralt", "wait 1", "click RoomLobby/startButton", "wait 1" });
            return commands.ToArray();
        }

        /// <summary>
        /// Object.FindObjectsOfType returns only active objects by default, so heroes deactivated
        /// by Duel drop out of later searches.
        /// </summary>
        static T[] All<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>();
        }

        static T Named<T>(string name) where T : Component
        {
            return All<T>().First(c => c.name == name);
        }

        /// <summary>
        /// The local hero and one enemy bot, the other bots taken off the map and the AI stopped.
        /// </summary>
        static Hero[] Duel()
        {
            // Stops the AI first so the remaining enemy does not act on its own.
            BotManager.Commands.DisableBots();
            // The foe is the first hero in find order whose team differs from the local hero's.
            Hero me = (Hero)PlayerManager.instance.LocalHero, foe = All<Hero>().First(hero => hero.EntityTeam != me.EntityTeam);
            foreach (Hero bot in All<Hero>().Where(hero => hero != me && hero != foe))
                bot.Active = false;
            return new[] { me, foe };
        }

        static List<Vector3> Minions(string objects)
        {
            // Each match yields its three coordinates; for example "MinionRangeEast(Clone) (1.5,
            // 0.0, -40.2)" becomes (1.5, 0, -40.2).
            return Regex.Matches(objects, @"Minion(Melee|Range)(West|East)\(Clone\) \((.*), (.*), (.*)\)").Cast<Match>()
                .Select(m => new Vector3(float.Parse(m.Groups[3].Value), float.Parse(m.Groups[4].Value), float.Parse(m.Groups[5].Value)))
                .ToList();
        }

        [Fact]
        public void InAPracticeMatchWithBotsMinionsWalkTheLanesTowersShootAndKillsPayGold()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Medium"));
            int towerShots = 0;
            // Subscribed before any waiting, so every tower shot and every gold payment from then
            // on is counted.
            foreach (Tower tower in All<Tower>())
                tower.onAttackFired += shooter => towerShots++;
            float goldForKills = 0;
            foreach (Hero hero in All<Hero>())
                hero.onGetGoldFromEnemy += (victim, gold, killer) => goldForKills += gold;

            // Six minions are expected after 35 seconds, at least one with |z| under 30.
            List<Vector3> early = Minions(run.Play("wait 35", "objects Minion"));
            // The later positions must differ from the early ones, which shows the minions moving.
            List<Vector3> late = Minions(run.Play("wait 60", "objects Minion"));
            run.Play("wait 60");

            // Six heroes, three of them West, so the bots fill both teams.
            Assert.Equal(6, All<Hero>().Length);
            Assert.Equal(3, All<Hero>().Count(hero => hero.EntityTeam == Team.West));
            Assert.Equal(6, early.Count);
            Assert.Contains(early, position => Mathf.Abs(position.z) < 30f);
            Assert.NotEmpty(late);
            Assert.NotEqual(early, late);
            Assert.True(towerShots > 0);
            Assert.True(goldForKills > 0);
        }

        [Fact]
        public void TheSpawnerWaitsOutItsWarmupThenSendsAWaveDownEachLaneEveryThirtySeconds()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Easy"));

            // None after 28 seconds; after 31, six, three with z below -30 and three above 30;
            // after 61, six more again with |z| above 30.
            List<Vector3> beforeWarmup = Minions(run.Play("wait 28", "objects Minion"));
            List<Vector3> firstWave = Minions(run.Play("wait 3", "objects Minion"));
            List<Vector3> secondWave = Minions(run.Play("wait 30", "objects Minion"));

            Assert.Empty(beforeWarmup);
            Assert.Equal(6, firstWave.Count);
            Assert.Equal(3, firstWave.Count(position => position.z < -30f));
            Assert.Equal(3, firstWave.Count(position => position.z > 30f));
            Assert.Equal(6, secondWave.Count(position => Mathf.Abs(position.z) > 30f));
        }

        [Fact]
        public void AMinionsCopyFromTheGameMasterLeavesOnceItHasDiedAndItsBodyIsHidden()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Easy"));
            // The keys 0 to 5 carry the prefab name, position, rotation, team byte, lane byte and
            // an int.
            Minion copy = MinionManager.instance.SpawnRemoteMinion(new ExitGames.Client.Photon.Hashtable { { (byte)0, "MinionMeleeWest" },
                { (byte)1, Vector3.zero }, { (byte)2, Quaternion.identity }, { (byte)3, (byte)Team.West }, { (byte)4, (byte)Assets._Maps.Lane.Middle }, { (byte)5, 900000 } });
            run.Play("wait 1");
            bool alive = All<Minion>().Contains(copy);
            // Once marked dead, the copy is still listed at the origin after 2 seconds and gone
            // after 4.
            copy.State = EntityState.Dead;
            string dying = run.Play("wait 2", "objects MinionMeleeWest");
            string gone = run.Play("wait 2", "objects MinionMeleeWest");

            Assert.True(alive);
            Assert.Contains("MinionMeleeWest(Clone) (0.0, 0.0, 0.0)", dying);
            Assert.DoesNotContain("MinionMeleeWest(Clone)", gone);
        }

        [Fact]
        public void AHeroWalksAroundGroundThatIsNotWalkableAndStopsWhereTheWalkableGroundEnds()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Easy"));
            Hero me = Duel()[0];
            // The target lies 8 units along x; the wall is centred 4 units along that path, 1 unit
            // wide in x and 9 deep in z.
            Vector3 start = me.Position, target = start + new Vector3(8f, 0f, 0f);
            var wall = new Bounds(new Vector3(start.x + 4f, 0f, start.z), new Vector3(1f, 2f, 9f));
            // Marks the graph nodes inside the wall's bounds as not walkable.
            AstarPath.active.UpdateGraphs(new Pathfinding.GraphUpdateObject(wall) { modifyWalkability = true, setWalkability = false });

            PlayerManager.InputDispatcher.MoveToPositionOnMap(target);
            bool crossed = false;
            for (int frame = 0; frame < 180; frame++)
            {
                run.Play("frames 1");
                Vector3 ground = new Vector3(me.Position.x, 0f, me.Position.z);
                // Set if on any frame the hero's ground point is more than 0.01 units from the
                // nearest walkable point, as a squared distance above 0.0001.
                crossed |= (AstarPath.active.GetNearest(ground).clampedPosition - ground).sqrMagnitude > 0.0001f;
            }
            Vector3 around = me.Position;
            // Sent to the wall's centre, the hero must end idle 0.4 to 1.1 units from it in x,
            // near the wall's edge at 0.5.
            PlayerManager.InputDispatcher.MoveToPositionOnMap(wall.center);
            run.Play("wait 3");

            Assert.False(crossed);
            Assert.Equal(target.x, around.x, 0.2f);
            Assert.Equal(target.z, around.z, 0.2f);
            Assert.Equal(EntityState.Idle, me.State);
            Assert.InRange(Mathf.Abs(me.Position.x - wall.center.x), 0.4f, 1.1f);
        }

        [Fact]
        public void ATowerIsOpenToAttackOnceItsPrerequisiteFallsAndTurnsOnAHeroThatHitsAnAllyHero()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Easy"));
            Hero[] duel = Duel();
            Hero me = duel[0], foe = duel[1];
            // The outer and inner towers of the local hero's team, found by name.
            Tower outer = Named<Tower>("TowerOuter" + me.EntityTeam), inner = Named<Tower>("TowerInner" + me.EntityTeam);

            // At first only the outer tower is targetable and the foe cannot target the inner one.
            Assert.True(outer.IsTargetable);
            Assert.False(inner.IsTargetable);
            Assert.False(foe.CanTargetEnemy(inner));

            // Damage of ten times its maximum life kills the outer tower in one hit, which opens
            // the inner one.
            outer.Controller.HandleHit(outer.MaxLife * 10f, foe, null);
            Assert.Equal(EntityState.Dead, outer.State);
            Assert.True(inner.IsTargetable);

            // The two heroes stand 3 units on either side of the inner tower, which has no target
            // yet.
            me.FixedPosition = inner.Position + new Vector3(3f, 0f, 0f);
            foe.FixedPosition = inner.Position + new Vector3(-3f, 0f, 0f);
            Assert.Null(inner.AttackTarget);
            // When the foe hits the local hero, the inner tower turns on the foe.
            me.Controller.HandleHit(1f, foe, null);
            Assert.Equal(foe.Id, inner.AttackTarget.Id);
        }

        [Fact]
        public void AConquestPointIsCapturedOnlyOnceUnlockedByOneTeamAloneAndIsLockedAfterwards()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Easy"));
            Hero[] duel = Duel();
            Hero me = duel[0], foe = duel[1];
            ConquestPoint point = Named<ConquestPoint>("ConquestPointLeft");
            // Kept on the point, the hero sees it locked with no progress after 20 seconds and
            // partly captured by its team once unlocked after 65.
            me.FixedPosition = point.Position;
            run.Play("wait 20");

            Assert.True(point.IsLocked);
            Assert.Equal(0f, point.CaptureProgress);

            run.Play("wait 45");
            Assert.True(point.IsUnlocked);
            Assert.InRange(point.CaptureProgress, 0.1f, 0.9f);
            Assert.Equal(me.EntityTeam, point.CapturingTeam);
            Assert.True(All<HUDConquest>().Single().IsVisible);

            // With both teams on the point, capture progress does not move.
            foe.FixedPosition = point.Position;
            float contested = point.CaptureProgress;
            run.Play("wait 3");
            Assert.Equal(contested, point.CaptureProgress);

            // Alone again on the point, the hero's team finishes the capture; the point then locks
            // and its progress returns to 0.
            foe.FixedPosition = foe.SpawnPoint;
            me.FixedPosition = point.Position;
            run.Play("wait 12");
            Assert.Equal(me.EntityTeam, point.LastCaptureTeam);
            Assert.True(point.IsLocked);
            Assert.Equal(0f, point.CaptureProgress);
        }

        [Fact]
        public void ATeamsTeleportSendsAHeroOnItToTheConquestPointItsTeamCapturedAndShowsItIsActive()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Easy"));
            Hero me = Duel()[0];
            ConquestPoint point = Named<ConquestPoint>("ConquestPointLeft");
            ConquestTransportTeleport teleport = Named<ConquestTransportTeleport>("ConquestTeleport" + me.EntityTeam);
            // While its team holds no point, a hero on the teleport stays there; the z check is to
            // one decimal place.
            me.FixedPosition = teleport.transform.position;
            run.Play("wait 2");
            Assert.Equal(teleport.transform.position.z, me.Position.z, 1);

            me.FixedPosition = point.Position;
            // 75 seconds on the point are enough for the team to capture it before the hero is
            // sent back to the teleport.
            run.Play("wait 75");
            Assert.Equal(me.EntityTeam, point.LastCaptureTeam);
            me.FixedPosition = teleport.transform.position;
            // The teleport looks for its units once a second; on the point the hero may at once
            // walk to fight.
            for (int frame = 0; frame < 40 && me.Position == teleport.transform.position; frame++)
                run.Play("frames 1");
            // The hero must end within 0.5 units of the point in the ground plane.
            Vector3 offset = me.Position - point.Position;
            Assert.InRange(new Vector2(offset.x, offset.z).magnitude, 0f, 0.5f);
            // The teleport's TeleportActive child is shown once it has worked.
            Assert.True(teleport.transform.Find("TeleportActive").gameObject.activeSelf);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void AHeroKillPaysItsKillerAndTheSameVictimWithinFiveSecondsPaysNothing()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Easy"));
            // Picked before Duel, which deactivates this ally so that All would no longer find it.
            Hero ally = All<Hero>().First(hero => hero.EntityTeam == PlayerManager.instance.LocalHeroTeam && hero.Id != PlayerManager.instance.LocalHero.Id);
            Hero[] duel = Duel();
            Hero me = duel[0], foe = duel[1];
            float cash = me.Wallet.Cash, allyCash = ally.Wallet.Cash;

            // The first kill pays at least the first-blood bonus; reporting the same victim again
            // returns None and pays nothing more.
            Assert.Equal(KillState.Killer, me.UpdateEntityDeath(foe, me));
            float firstKill = me.Wallet.Cash - cash;
            Assert.Equal(KillState.None, me.UpdateEntityDeath(foe, me));
            Assert.Equal(firstKill, me.Wallet.Cash - cash);
            // The ally's death, reported to the local hero with the foe as killer, leaves the
            // ally's cash unchanged.
            Assert.Equal(KillState.None, me.UpdateEntityDeath(ally, foe));
            Assert.Equal(allyCash, ally.Wallet.Cash);
            Assert.True(firstKill >= InventorySettings.currentInstance.perFirstBlood);

            // After 6 seconds the same victim pays again, past the five-second window.
            run.Play("wait 6");
            Assert.Equal(KillState.Killer, me.UpdateEntityDeath(foe, me));
        }

        [Fact]
        public void TheDifficultyChosenForPracticeSetsTheBotsTickAndTheBotsFillBothTeams()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Hard"));
            // Counts the heroes whose AI reactor is running: five bots, every hero but the local
            // one.
            HeroAI[] bots = All<HeroMasterController>().Where(c => c.heroAI.AIReactor.enabled).Select(c => c.heroAI).ToArray();

            Assert.Equal(5, bots.Length);
            Assert.All(bots, bot => Assert.Equal(BotDifficulty.DiffLvl.Hard, bot.Difficulty.DifficultyLevel));
            Assert.All(bots, bot => Assert.Equal(BotManager.instance.hardestBotTickDuratoin, bot.Difficulty.TickDuration));
            // A level of 0 maps to Easy and 0.5 to Medium.
            Assert.Equal(BotDifficulty.DiffLvl.Easy, BotDifficulty.FromLevel(0f));
            Assert.Equal(BotDifficulty.DiffLvl.Medium, BotDifficulty.FromLevel(0.5f));
            Assert.Equal(3, All<Hero>().Count(hero => hero.EntityTeam == Team.East));
        }

        [Fact]
        public void AMonsterLeavesADropAndTheEnemyChestAndIntelVendorGiveTheirKillerTheEnemysIntel()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            run.Play(Practice("Easy"));
            Hero[] duel = Duel();
            Hero me = duel[0];
            Monster monster = Named<Monster>("MonsterLeft");
            Chest chest = All<Chest>().First(c => c.EntityTeam != me.EntityTeam);
            VendorEntity vendor = All<VendorEntity>().First(v => v.EntityTeam != me.EntityTeam);

            // Killing the monster leaves one drop within 1 unit of where it died.
            monster.Controller.HandleHit(monster.MaxLife * 10f, me, null);
            run.Play("frames 2");
            Drop drop = All<Drop>().Single();
            Assert.Equal("GreenHealingPotionNormal", drop.dropName);
            Assert.True((drop.Position - monster.Position).magnitude < 1f);

            Assert.DoesNotContain(me.AllCollectedBoosts, boost => boost.name == "Enemy intel");
            // Breaking the enemy chest gives the hero one Enemy intel boost at once.
            chest.Controller.HandleHit(chest.MaxLife * 10f, me, null);
            Assert.Contains(me.AllCollectedBoosts, boost => boost.name == "Enemy intel");
            run.Play("wait 10"); // the warning waits out the program's first minute
            vendor.Controller.HandleHit(vendor.MaxLife * 10f, me, null);
            // The screen after hitting the enemy's vendor must not warn the local player; killing
            // it gives a second intel boost.
            string theirsHit = run.Play("frames 1", "screen");
            Assert.Equal(EntityState.Dead, vendor.State);
            Assert.Equal(2, me.AllCollectedBoosts.Count(boost => boost.name == "Enemy intel"));

            // Only the team whose intel vendor is hit is warned.
            VendorEntity ours = All<VendorEntity>().First(v => v.EntityTeam == me.EntityTeam && v.isIntelHolder);
            // A hit of a tenth of its life on the team's own intel holder brings the warning that
            // names the foe.
            ours.Controller.HandleHit(ours.MaxLife * 0.1f, duel[1], null);
            string oursHit = run.Play("frames 1", "screen");
            Assert.DoesNotContain("Your intel is attacked", theirsHit);
            Assert.Contains("Your intel is attacked by " + duel[1].EntityName, oursHit);
        }

        [Fact]
        public void TheTestArenasActivatorShocksAHeroThatHitsItOrCrossesItsLineOncePerCooldown()
        {
            if (InProcessRun.Elsewhere(this))
                return;
            var run = new InProcessRun();
            // The map is picked through the button path given, for the map that has the activator.
            run.Play(Practice("Easy", "MapButton(Clone)#3"));
            Hero me = Duel()[0];
            EntityActivator activator = Named<EntityActivator>("Activator");
            // The hero stands 2 units from the activator in z.
            me.FixedPosition = activator.Position + new Vector3(0f, 0f, 2f);
            run.Play("frames 1");
            float life = me.Life;

            // The first hit lowers the hero's life; a second hit within the cooldown does not
            // lower it.
            activator.Controller.HandleHit(1f, me, null);
            run.Play("frames 2");
            Assert.True(me.Life < life);
            life = me.Life;
            activator.Controller.HandleHit(1f, me, null);
            run.Play("frames 2");
            Assert.True(me.Life >= life);

            // Moving the hero to this point lowers its life again.
            me.FixedPosition = new Vector3(20f, 0f, -25f);
            life = me.Life;
            run.Play("frames 2");
            Assert.True(me.Life < life);
        }
    }
}
