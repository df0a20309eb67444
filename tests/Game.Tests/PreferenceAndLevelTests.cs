/*
 * Checks how boosts combine on an entity's preference values and how experience turns into levels.
 * Each test builds a preference or Level object directly, feeds it boosts or experience and reads
 * back the resulting values. Engine.Reset gives each test fresh engine state, and the xUnit
 * "Engine" collection keeps these tests from running in parallel with other classes that share the
 * engine.
 */
using Assets._Common;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// How boosts add up on an entity's values, the limits of speed, armour and cooldown
    /// reduction, and the experience a level takes.
    /// </summary>
    [Collection("Engine")]
    public class PreferenceAndLevelTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the reset runs before each one.
        /// </summary>
        public PreferenceAndLevelTests()
        {
            Engine.Reset();
        }

        /// <summary>
        /// A skill's boosts take ids of its name's hash; the other boosts count up from 0.
        /// </summary>
        const int StackingId = 123456789;

        /// <summary>
        /// Builds an attack boost that lasts the given seconds; its second argument is true only
        /// for a positive value. For example, Boost(2, 5, StackingId, 3) is +2 for 5 seconds and
        /// may stack up to 3 times under one id.
        /// </summary>
        static EntityBoost Boost(float value, float seconds, int id = -1, int maxStacks = 1)
        {
            return new EntityBoost(value, value > 0, BoostType.Attack, seconds, null, null, string.Empty, id, maxStacks);
        }

        [Fact]
        public void ABoostAgainStacksUpToItsMaximumOthersAddAndExpiredOnesFallAway()
        {
            var attack = new SimplePreference(10);

            attack.AddBoost(Boost(2, 5, StackingId, 3));
            attack.AddBoost(Boost(2, 5, StackingId, 3));
            // Two stacks so far: 10 + 2 + 2 = 14.
            Assert.Equal(14, attack.FullValue);
            attack.AddBoost(Boost(2, 5, StackingId, 3));
            attack.AddBoost(Boost(2, 5, StackingId, 3));
            // The fourth add goes past the 3-stack maximum, so the value stops at 10 + 3 * 2 = 16.
            Assert.Equal(16, attack.FullValue);

            attack.AddBoost(Boost(1, 1));
            // A boost without an id adds on top of the stacks: 16 + 1 = 17.
            Assert.Equal(17, attack.FullValue);
            for (int i = 0; i < 60; i++)
                Engine.Step();
            // After 60 engine steps the one-second boost has expired, and only the stacks remain.
            Assert.Equal(16, attack.FullValue);

            // Removing by the stacking id drops all three stacks at once; the zero value and
            // duration play no part in the match.
            attack.RemoveBoost(Boost(0, 0, StackingId));
            Assert.Equal(10, attack.FullValue);
        }

        [Fact]
        public void SpeedTakesTheStrongestBoostEachWayArmourStaysWithinNoneAndAllCooldownReductionStopsAtHalf()
        {
            var speed = new MSpeedPreference(5);
            var heard = new System.Collections.Generic.List<float>();
            // Records BoostValue after each recalculation, so the list traces the boost step by
            // step.
            speed.onPreferenceBoostRecalculated += preference => heard.Add(preference.BoostValue);
            speed.AddBoost(Boost(2, 5));
            speed.AddBoost(Boost(1, 5));
            speed.AddBoost(Boost(-3, 5, StackingId));
            // Only the strongest boost each way counts: +2 and -3 give -1, so 5 - 1 = 4. The +1
            // changes nothing, which is why the second value heard is still 2.
            Assert.Equal(4, speed.FullValue);
            speed.RemoveBoost(Boost(0, 0, StackingId));
            Assert.Equal(new float[] { 2, 2, -1, 2 }, heard);

            var armor = new ArmorPreference(0.5f);
            armor.AddBoost(Boost(0.8f, 5));
            // 0.5 + 0.8 = 1.3 is clamped to 1, and 1.3 - 2 = -0.7 is clamped to 0;
            // FullValueUnreduced keeps the -0.7.
            Assert.Equal(1, armor.FullValue);
            armor.AddBoost(Boost(-2f, 5));
            Assert.Equal(0, armor.FullValue);
            Assert.Equal(-0.7f, armor.FullValueUnreduced, 3);

            var cooldown = new CooldownReducePreference(0.3f);
            cooldown.AddBoost(Boost(0.4f, 5));
            // 0.3 + 0.4 = 0.7 is capped at 0.5.
            Assert.Equal(0.5f, cooldown.FullValue);

            var range = new DownLimitPreference(2) { downLimit = 1.5f };
            range.AddBoost(Boost(-1, 5));
            // 2 - 1 = 1 is held at the downLimit of 1.5.
            Assert.Equal(1.5f, range.FullValue);
        }

        [Fact]
        public void EachLevelTakesMoreExperienceUpToTheLastAndALevelRegainedIsNoNewLevelUp()
        {
            LevelSettings.currentInstance = new LevelSettings { increaseExpPerLevel = 90, maxLevel = 4 };
            FakeHero fake;
            IHeroControllable entity = FakeHero.Create(out fake);
            int changes = 0, levelUps = 0;
            // changes counts calls of the boost callback, and levelUps counts calls of the
            // level-up delegate.
            var level = new Level(new Statistics().Initialize(), boost => changes++, entity);
            level.AddOnLevelUpDelegate(e => levelUps++);

            level.Exp = 99;
            Assert.Equal(1, level.Lvl);
            level.Exp = 100;
            Assert.Equal(2, level.Lvl);
            // The assertions fix level 2 at 100 experience and level 3 at 290.
            Assert.Equal(290, level.NextLvlExp);
            level.Exp = 10000;
            Assert.Equal(4, level.Lvl);
            // Jumping to 10000 stops at maxLevel 4, and each of the three levels gained fires both
            // counters once.
            Assert.Equal(new[] { 3, 3 }, new[] { changes, levelUps });

            level.Exp = 150;
            Assert.Equal(2, level.Lvl);
            level.Exp = 300;
            Assert.Equal(3, level.Lvl);
            // Dropping to level 2 and climbing back to 3 fires no further level-up, so the count
            // stays at 3.
            Assert.Equal(3, levelUps);
        }
    }
}
