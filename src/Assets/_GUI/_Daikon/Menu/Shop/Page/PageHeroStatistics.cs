/*
 * Fills a hero's skills page. The title joins the hero's localized name with the skills label, and
 * each of the four slots gets a name, icon and description from the InitDataManager skill list.
 * The first three slots use SetSkillData; the fourth uses SetPassiveData, which prefixes the name
 * with the passive label.
 */
using System.Linq;
using Assets._Manager;
using Assets.Managers;
using Assets._OutGame;

namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public class PageHeroStatistics : Page
    {
        public dfControl Control
        {
            // Looks up the component on every access rather than caching it.
            get { return GetComponent<dfControl>(); }
        }

        public dfLabel Skill1Title;
        public dfTextureSprite Skill1Icon;
        public dfRichTextLabel Skill1Description;
        public dfLabel Skill2Title;
        public dfTextureSprite Skill2Icon;
        public dfRichTextLabel Skill2Description;
        public dfLabel Skill3Title;
        public dfTextureSprite Skill3Icon;
        public dfRichTextLabel Skill3Description;
        public dfLabel Skill4Title;
        public dfTextureSprite Skill4Icon;
        public dfRichTextLabel Skill4Description;


        private int maxItemSize = 160;

        public void Init(Hero hero)
        {
            Title.Text = hero.HeroInitDataValues.LocalizedEntityName + " - " + LanguageManager.GetLocalizedString(LocalizationKey.SKILLS);
            // Each lookup uses First, so a skill name missing from the list throws
            // InvalidOperationException and stops the remaining slots from being filled.
            SetSkillData(PersistentSingleton<InitDataManager>.instance.Skills.First(a => a.skillName == hero.HeroInitDataValues.skill1), Skill1Title, Skill1Icon, Skill1Description);
            SetSkillData(PersistentSingleton<InitDataManager>.instance.Skills.First(a => a.skillName == hero.HeroInitDataValues.skill2), Skill2Title, Skill2Icon, Skill2Description);
            SetSkillData(PersistentSingleton<InitDataManager>.instance.Skills.First(a => a.skillName == hero.HeroInitDataValues.skill3), Skill3Title, Skill3Icon, Skill3Description);
            SetPassiveData(PersistentSingleton<InitDataManager>.instance.Skills.First(a => a.skillName == hero.HeroInitDataValues.skill4), Skill4Title, Skill4Icon, Skill4Description);
        }

        private void SetSkillData(SkillData skill, dfLabel title, dfTextureSprite icon, dfRichTextLabel descriptionLabel)
        {
            title.Text = skill.LocalizedSkillName;
            icon.Texture = skill.Icon;
            descriptionLabel.Text = skill.LocalizedDescription;
        }

        private void SetPassiveData(SkillData skill, dfLabel title, dfTextureSprite icon, dfRichTextLabel descriptionLabel)
        {
            // Same as SetSkillData except that the title reads the passive label, a dash and then
            // the skill name.
            title.Text = LanguageManager.GetLocalizedString(LocalizationKey.PASSIVE) + " - " + skill.LocalizedSkillName;
            icon.Texture = skill.Icon;
            descriptionLabel.Text = skill.LocalizedDescription;
        }

    }
}
