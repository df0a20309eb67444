/*
 * Checks Hero.UpdateEntityDeath, which returns a KillState and pays the hero gold and experience
 * when a victim dies. The constructor resets the engine, installs settings with a distinct number
 * for each bonus, builds a scene with the managers a hero uses, and initializes one West hero that
 * carries a rendered child. Victim builds each dead entity as a FakeHero on the East team, with a
 * given id, level and position, whose GetGivenGold and GetGivenExp answers depend on the
 * RewardKillState passed in. The sums below show which of those answers the hero was paid.
 */
using System;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What a hero earns when an enemy dies: by its own hand the victim's kill reward with the
    /// bonuses of the moment, as a helper the assist reward, and nothing twice for one death.
    /// </summary>
    [Collection("Engine")]
    public class KillRewardTests
    {
        Hero hero;

        public KillRewardTests()
        {
            Engine.Reset();
            // Cash starts at 0 so the wallet equals the sum paid, and each bonus has its own value
            // so that a bonus paid by mistake would show in the totals.
            InventorySettings.currentInstance = new InventorySettings { cash = 0, maxItemCount = 9, maxConsumableItemCount = 2, perDoubleKill = 100, perTripleKill = 200, per2ndKill = 50, per3rdKill = 100, perFirstBlood = 1000, perLowerLevel = 20, perUpperLevel = 40 };
            LevelSettings.currentInstance = new LevelSettings { maxLevel = 13, startLevel = 1, perDoubleKill = 50, perTripleKill = 100, per2ndKill = 20, per3rdKill = 40, perFirstBlood = 500, perLowerLevel = 10, perUpperLevel = 20 };
            RespawnSettings.currentInstance = new RespawnSettings { startRespawnInterval = 8 };
            Engine.BuildScene(() =>
            {
                new GameObject("GameManager").AddComponent<Assets.game.GameManager>();
                new GameObject("DataLoader").AddComponent<DataLoader>();
                new GameObject("ShopManager").AddComponent<Assets._Shop.ShopManager>();
                new GameObject("EntityManager").AddComponent<EntityManager>();
                new GameObject("PlayerManager").AddComponent(typeof(Hero).Assembly.GetType("Assets._Manager.PlayerManager"));
                hero = new GameObject("Killer").AddComponent<Hero>();
                // The hero gets a MainRenderer child with a MeshRenderer and a material before
                // Initialize runs.
                var body = new GameObject("Body").AddComponent<MainRenderer>();
                body.transform.parent = hero.transform;
                body.mainRenderer = body.gameObject.AddComponent<MeshRenderer>();
                body.mainRenderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
            });
            hero.Initialize(hero.gameObject.AddComponent<HeroMasterController>(), new HeroInitValues { entityName = "Killer", maxLife = 500 }, Team.West, 1);
        }

        static IHeroControllable Victim(EType type, int id, int lvl, Vector3 position)
        {
            FakeHero fake;
            IHeroControllable victim = FakeHero.Create(out fake);
            fake.Values["EntityType"] = type;
            fake.Values["EntityTeam"] = Team.East;
            fake.Values["Id"] = id;
            fake.Values["Lvl"] = lvl;
            fake.Values["Position"] = position;
            // Gold by reward state: 300 for Kill, 100 for Assist and 10 for any other state, the
            // team share in the sums below.
            fake.Calls["GetGivenGold"] = args => (RewardKillState)args[0] == RewardKillState.Kill ? 300f : (RewardKillState)args[0] == RewardKillState.Assist ? 100f : 10f;
            // Experience by the same rule: 200, 80 and 5.
            fake.Calls["GetGivenExp"] = args => (RewardKillState)args[0] == RewardKillState.Kill ? 200 : (RewardKillState)args[0] == RewardKillState.Assist ? 80 : 5;
            return victim;
        }

        [Fact]
        public void TheKillerEarnsTheVictimsRewardWithTheTeamShareOnceForADeath()
        {
            int exp = hero.Exp;
            IHeroControllable minion = Victim(EType.Minion, 2, 1, Vector3.zero);

            // Killing a minion pays both the kill reward and the team share: gold 300 + 10 = 310
            // and experience 200 + 5 = 205.
            Assert.Equal(KillState.MinionKiller, hero.UpdateEntityDeath(minion, hero));
            Assert.Equal(310f, hero.Wallet.Cash);
            Assert.Equal(exp + 205, hero.Exp);

            // A second report of the same minion's death returns None and pays nothing.
            Assert.Equal(KillState.None, hero.UpdateEntityDeath(minion, hero));
            Assert.Equal(310f, hero.Wallet.Cash);
            // A tower with a new id pays another 300 + 10, so 310 + 310 = 620.
            Assert.Equal(KillState.TowerKiller, hero.UpdateEntityDeath(Victim(EType.Tower, 3, 1, Vector3.zero), hero));
            Assert.Equal(620f, hero.Wallet.Cash);
            IHeroControllable ally = Victim(EType.Minion, 4, 1, Vector3.zero);
            ((FakeHero)(object)ally).Values["EntityTeam"] = Team.West;
            // A victim on the hero's own team pays nothing and returns None.
            Assert.Equal(KillState.None, hero.UpdateEntityDeath(ally, hero));
            Assert.Equal(620f, hero.Wallet.Cash);
        }

        [Fact]
        public void AHelperNearAMinionOrAtATowerEarnsTheAssistAndOtherwiseOnlyTheTeamShare()
        {
            // The killer is another West hero, so this hero can only be a helper.
            IHeroControllable killer = Victim(EType.Hero, 9, 1, Vector3.zero);
            ((FakeHero)(object)killer).Values["EntityTeam"] = Team.West;

            // Minion 7 units away: assist 100 + share 10 = 110.
            Assert.Equal(KillState.MinionAssist, hero.UpdateEntityDeath(Victim(EType.Minion, 2, 1, new Vector3(0, 0, 7)), killer));
            Assert.Equal(110f, hero.Wallet.Cash);
            // Minion 9 units away: only the share, 110 + 10 = 120, so for minions the assist range
            // ends between 7 and 9 units.
            Assert.Equal(KillState.Victim, hero.UpdateEntityDeath(Victim(EType.Minion, 3, 1, new Vector3(0, 0, 9)), killer));
            Assert.Equal(120f, hero.Wallet.Cash);
            // A tower 30 units away still pays the assist: 120 + 100 + 10 = 230.
            Assert.Equal(KillState.TowerAssist, hero.UpdateEntityDeath(Victim(EType.Tower, 4, 1, new Vector3(0, 0, 30)), killer));
            Assert.Equal(230f, hero.Wallet.Cash);
        }
    }
}
