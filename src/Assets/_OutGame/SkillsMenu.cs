using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Menu.Profile;
using UnityEngine;

namespace Assets._OutGame
{
    /// <summary>
    /// Character page for the hero's skill upgrades. Each skill (one SkillSplice per skill) has one
    /// value per upgrade row (one slider per row, with its highlight for pad navigation); choosing a
    /// skill shows its values on the sliders and moving a slider changes the chosen skill's value.
    /// A skill with no saved upgrade starts at DefaultUpgradeValue in every row, as the room lobby
    /// assumes. SaveSkillsUpgrades writes the values back to the hero's SkillUpgrades.
    /// </summary>
    public class SkillsMenu : UICharacterMenuPage
    {
        public const int DefaultUpgradeValue = 2;

        public List<SkillSplice> skillsSplices = new List<SkillSplice>();
        public List<dfSlider> skillSliders = new List<dfSlider>();
        public List<dfControl> skillHighlights = new List<dfControl>();

        private Hero hero;
        private int[][] upgrades;
        private int currentSkill;

        protected override void Awake()
        {
            base.Awake();
            for (int i = 0; i < skillsSplices.Count; i++)
            {
                skillsSplices[i].SkillsMenu = this;
                skillsSplices[i].SplicePosition = i;
            }
            foreach (dfSlider slider in skillSliders)
            {
                slider.ValueChanged += OnSliderValueChanged;
            }
        }

        private void OnDestroy()
        {
            foreach (dfSlider slider in skillSliders)
            {
                if (slider != null)
                    slider.ValueChanged -= OnSliderValueChanged;
            }
        }

        public override void InitWithHeroInitValues(Hero hero)
        {
            base.InitWithHeroInitValues(hero);
            this.hero = hero;

            upgrades = new int[skillsSplices.Count][];
            for (int skill = 0; skill < upgrades.Length; skill++)
            {
                upgrades[skill] = new int[skillSliders.Count];
                for (int row = 0; row < skillSliders.Count; row++)
                {
                    upgrades[skill][row] = DefaultUpgradeValue;
                    if (hero.SkillUpgrades != null && skill < hero.SkillUpgrades.Count() && row < hero.SkillUpgrades[skill].Values.Count())
                        upgrades[skill][row] = hero.SkillUpgrades[skill].Values[row];
                }
            }

            SetSkill(0);
        }

        /// <summary>
        /// Makes the skill at this position the one the sliders show and change.
        /// </summary>
        public void SetSkill(int position)
        {
            if (position < 0 || position >= skillsSplices.Count)
                return;

            currentSkill = position;
            for (int i = 0; i < skillsSplices.Count; i++)
            {
                if (i == position)
                    skillsSplices[i].Activate();
                else
                    skillsSplices[i].Deactivate();
            }
            RefreshSliders();
        }

        /// <summary>
        /// Every row of every skill goes back to DefaultUpgradeValue. Ignored while the page is
        /// hidden.
        /// </summary>
        public void Reset()
        {
            if (!IsVisible || upgrades == null)
                return;

            foreach (int[] skill in upgrades)
            {
                for (int row = 0; row < skill.Length; row++)
                    skill[row] = DefaultUpgradeValue;
            }
            RefreshSliders();
        }

        public void OnResetButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            Reset();
        }

        /// <summary>
        /// Hides the highlights; the values stay until SaveSkillsUpgrades.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            foreach (dfControl highlight in skillHighlights)
            {
                highlight.IsVisible = false;
            }
        }

        /// <summary>
        /// Writes the values into the hero's SkillUpgrades entries (a hero without them keeps the
        /// room lobby's default).
        /// </summary>
        public void SaveSkillsUpgrades()
        {
            if (hero == null || upgrades == null || hero.SkillUpgrades == null)
                return;

            for (int skill = 0; skill < upgrades.Length && skill < hero.SkillUpgrades.Count(); skill++)
            {
                for (int row = 0; row < upgrades[skill].Length && row < hero.SkillUpgrades[skill].Values.Count(); row++)
                    hero.SkillUpgrades[skill].Values[row] = upgrades[skill][row];
            }
        }

        private void RefreshSliders()
        {
            if (upgrades == null || currentSkill >= upgrades.Length)
                return;

            for (int row = 0; row < skillSliders.Count; row++)
            {
                skillSliders[row].SetValue(upgrades[currentSkill][row]);
            }
        }

        private void OnSliderValueChanged(dfControl control, float value)
        {
            if (upgrades == null || currentSkill >= upgrades.Length)
                return;

            int row = skillSliders.IndexOf(control as dfSlider);
            if (row >= 0)
                upgrades[currentSkill][row] = (int)System.Math.Round(value);
        }
    }
}
