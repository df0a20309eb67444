/*
 * Checks a Skill's cooldown, cost, level limits, energy charging, skill-point availability and
 * description text against a fake hero whose values and calls come from dictionaries. The
 * constructor builds a scene in the playing state and four identical skills: each costs 40 with a
 * 10-second cooldown, and each level above the first adds 5 to the cost and -2 seconds to the
 * cooldown.
 */
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A skill's cooldown and cost, its levels, the ultimate's unlock and the selectable values of
    /// its description.
    /// </summary>
    [Collection("Engine")]
    public class SkillRuleTests
    {
        readonly IHeroControllable hero;
        readonly FakeHero fake;
        readonly List<Skill> skills = new List<Skill>();

        public SkillRuleTests()
        {
            Engine.Reset();
            Engine.BuildScene(() =>
            {
                new GameObject("DataPackageManager").AddComponent<DataPackageManager>();
            });
            GameStateManager.Current = new GameStateItem { Type = GameStateType.PlayingGame };
            hero = FakeHero.Create(out fake);
            fake.Values["EntityType"] = EType.Hero;
            fake.Values["SkillEnergyType"] = EnergyType.Stamina;
            fake.Values["Trans"] = new GameObject("Hero").transform;
            fake.Values["LocalEntity"] = new GameObject("HeroEntity").AddComponent<Hero>();
            // Both lookups resolve against the skills list, so a skill's index is its position
            // there, and index 2 is the skill the later tests treat as the ultimate.
            fake.Calls["FindSkillId"] = args => skills.IndexOf((Skill)args[0]);
            fake.Calls["GetSkill"] = args => skills[(int)args[0]];
            for (int i = 0; i < 4; i++)
            {
                Skill skill = new GameObject("Skill" + i).AddComponent<Skill>();
                skill.Initialize(hero, new SkillData { skillName = "Skill" + i, type = SkillType.None, manaCost = 40, coolDown = 10, afterLevelUpgrade = new SkillData.AfterLevelUpgrade { manaCost = 5, coolDown = -2 } });
                skills.Add(skill);
            }
        }

        /// <summary>
        /// Steps the engine ceil(seconds / FrameTime) times, so at least the given time passes; the
        /// one-decimal tolerances below absorb a partial last frame.
        /// </summary>
        static void Wait(float seconds)
        {
            for (int i = 0; i < seconds / Engine.FrameTime; i++)
                Engine.Step();
        }

        [Fact]
        public void ACooldownIsCutByTheCastersReductionAndALevelChangeKeepsWhatIsLeftOfIt()
        {
            fake.Values["CooldownReduction"] = 0.25f;
            Skill skill = skills[0];
            Assert.False(skill.IsActivable);

            skill.Level = 1;
            // Level 1 uses the base 10 seconds, cut by the caster's 25% reduction to 7.5.
            Assert.Equal(7.5f, skill.CoolDown);
            Assert.True(skill.IsActivable);

            skill.Activate();
            Assert.False(skill.IsActivable);
            Wait(2);
            float left = skill.CoolDownLeft;
            Assert.Equal(5.5f, left, 1);

            skill.Level = 3;
            // Level 3 adds two upgrades: 10 - 2 - 2 = 6 seconds, times 0.75 gives 4.5, and the
            // cost becomes 40 + 5 + 5 = 50. The running cooldown keeps its 7.5 - 2 = 5.5 seconds
            // rather than being recomputed, so the 6 seconds waited next end it.
            Assert.Equal(4.5f, skill.CoolDown);
            Assert.Equal(left, skill.CoolDownLeft, 3);
            Assert.Equal(50f, skill.ManaCost);
            Wait(6);
            Assert.True(skill.IsActivable);
        }

        [Fact]
        public void ALevelTakenBackToZeroOrFromTheTopUndoesOnlyItsOwnStep()
        {
            Skill skill = skills[0];
            skill.Level = 1;
            skill.Level = 0;
            skill.Level = 1;
            // The cost is back at the base 40, so going to 0 and back to 1 left no upgrade applied
            // twice.
            Assert.Equal(40f, skill.ManaCost);

            skill.Level = 4;
            // The lowering runs on a worker thread with a 5-second wait, so a set that never
            // returns fails the test instead of hanging the run.
            bool lowered = System.Threading.Tasks.Task.Run(() => skill.Level = 3).Wait(5000);
            Assert.True(lowered);
            Assert.Equal(50f, skill.ManaCost);
        }

        [Fact]
        public void ACastChargesTheHerosEnergyOrLifeAndTheUltimateStopsAtLevelTwo()
        {
            skills[0].Level = 1;
            skills[0].Activate();
            Assert.Equal(40f, hero.LostMana);

            fake.Values["SkillEnergyType"] = EnergyType.Life;
            // The first cast started the cooldown, so it is reset before the second cast can
            // charge life.
            skills[0].ResetCooldown();
            skills[0].Activate();
            Assert.Equal(40f, hero.LostLife);

            // Without NotUsingUltimateSkill the ultimate refuses level 4 and stays at 0, yet
            // accepts 2; once the flag is set, 4 is accepted.
            skills[2].Level = 4;
            Assert.Equal(0, skills[2].Level);
            skills[2].Level = 2;
            Assert.Equal(2, skills[2].Level);
            fake.Values["NotUsingUltimateSkill"] = true;
            skills[2].Level = 4;
            Assert.Equal(4, skills[2].Level);
        }

        [Fact]
        public void SkillPointsGoToTheFirstSkillsUpToLevelFourAndToTheUltimateAtHeroLevelsFourAndEight()
        {
            fake.Values["AviableSkillPoints"] = 1;
            fake.Values["Lvl"] = 3;
            Assert.True(InputController.IsSkillAvailable(0, hero));
            Assert.False(InputController.IsSkillAvailable(2, hero));
            Assert.False(InputController.IsSkillAvailable(3, hero));

            fake.Values["Lvl"] = 4;
            Assert.True(InputController.IsSkillAvailable(2, hero));
            skills[2].Level = 1;
            Assert.False(InputController.IsSkillAvailable(2, hero));
            fake.Values["Lvl"] = 8;
            // Hero level 4 unlocks the ultimate's first level and hero level 8 its second; each
            // level taken closes it again until the next threshold.
            Assert.True(InputController.IsSkillAvailable(2, hero));
            skills[2].Level = 2;
            Assert.False(InputController.IsSkillAvailable(2, hero));

            skills[1].Level = 4;
            // A regular skill at level 4 is capped, no points blocks it, and the AfterGame state
            // blocks it even with a point.
            Assert.False(InputController.IsSkillAvailable(1, hero));
            fake.Values["AviableSkillPoints"] = 0;
            Assert.False(InputController.IsSkillAvailable(0, hero));
            fake.Values["AviableSkillPoints"] = 1;
            GameStateManager.Current = new GameStateItem { Type = GameStateType.AfterGame };
            Assert.False(InputController.IsSkillAvailable(0, hero));
        }

        [Fact]
        public void ASelectableValueTakesTheOptionOfTheLevelOrLeavesTheTextWhenAGroupHasTooFew()
        {
            Skill skill = skills[0];

            Assert.Equal("Deals 20 damage for 2 s", skill.ParseStringForSelectableValue("Deals {10:20:30} damage for {1:2:3} s", 1));
            Assert.Equal("Deals 10 damage", skill.ParseStringForSelectableValue("Deals {10:20:30} damage", 0));
            // Level 2 asks for a third option and the {10:20} group has only two, so the whole
            // string comes back unchanged, including the {1:2:3} group that had one.
            Assert.Equal("Deals {10:20} damage for {1:2:3} s", skill.ParseStringForSelectableValue("Deals {10:20} damage for {1:2:3} s", 2));
            Assert.Equal("No choice", skill.ParseStringForSelectableValue("No choice", 3));
        }
    }
}
