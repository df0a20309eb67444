using System.Collections.Generic;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace ScriptableSkills
{
    /// <summary>
    /// Code behind a skill whose behaviour is more than its data. The owning Skill calls these
    /// hooks; an Activate that returns false stops the skill's default cast.
    /// </summary>
    public abstract class ScriptableSkill
    {
        protected string[] commands;
        protected Skill skillParent;
        protected IHeroControllable hero;
        /// <summary>
        /// The skill's most recent bullet, until it is released.
        /// </summary>
        protected BulletEffect lastBullet;

        public virtual void Initialize(string[] commands, Skill skillParent)
        {
            this.commands = commands ?? new string[0];
            this.skillParent = skillParent;
            hero = skillParent != null ? skillParent.Sender as IHeroControllable : null;
            if (skillParent != null)
            {
                skillParent.onCurrentBulletSpawn += OnBulletSpawn;
                skillParent.onCurrentBulletHit += OnBulletHit;
                skillParent.onCurrentBulletExplode += OnBulletExplode;
            }
        }

        public virtual void PostInitialize()
        {
        }

        public virtual void OnEnableSkill(Skill skill)
        {
        }

        public virtual void OnSkillDestroy()
        {
        }

        public virtual bool Activate()
        {
            return true;
        }

        public virtual bool Activate(IEntityControllable target)
        {
            return true;
        }

        public virtual bool Activate(Vector3 pos)
        {
            return true;
        }

        public virtual bool Activate(Vector3 beg, Vector3 end)
        {
            return true;
        }

        public virtual bool Activate(Vector3[] points)
        {
            return true;
        }

        public virtual void OnBulletSpawn(BulletEffect bullet)
        {
            lastBullet = bullet;
        }

        public virtual void OnBulletHit(IEntityControllable target)
        {
        }

        public virtual void OnBulletExplode(Vector3 pos)
        {
        }

        public virtual void ReleaseBullet(BulletEffect bullet)
        {
            if (lastBullet == bullet)
                lastBullet = null;
        }

        /// <summary>
        /// True when the skill belongs to the hero of this device's player.
        /// </summary>
        protected bool SkillHeroIsLocal
        {
            get { return hero != null && hero.IsControlledByLocalInput; }
        }

        /// <summary>
        /// Evaluates a value formula of the skill data with the skill's interpreter data.
        /// </summary>
        protected float CalcStr(string str)
        {
            if (string.IsNullOrEmpty(str))
                return 0f;
            return SkillManager.Interpreter.Calculate(str, skillParent.InterpreterData);
        }

        protected string GetScriptableVal(int id)
        {
            return skillParent.GetScriptableValue(id);
        }

        protected string GetScriptableVal(SkillDescriptionStatisticType type)
        {
            return skillParent.GetScriptableValue(type);
        }

        protected float CustomizationValue(int valueId)
        {
            return skillParent.GetCustomizationValue(valueId);
        }

        /// <summary>
        /// Adds the hero's ability power times the scale (the skill's own scale when none is given).
        /// </summary>
        protected float ScaleToAP(float value)
        {
            return ScaleToAP(value, skillParent.AbilityScale);
        }

        protected float ScaleToAP(float value, float scale)
        {
            return hero != null ? value + hero.AbilityPower * scale : value;
        }

        /// <summary>
        /// Sum of the stack counts of the boosts with the given name.
        /// </summary>
        protected static int GetStackCount(string boostName, List<EntityBoost> boosts)
        {
            int count = 0;
            if (boosts == null)
                return 0;
            foreach (EntityBoost boost in boosts)
            {
                if (boost != null && boost.name == boostName)
                    count += Mathf.Max(1, boost.stackCount);
            }
            return count;
        }

        protected T GetScriptableSkill<T>(int skillIndex) where T : ScriptableSkill
        {
            if (hero == null)
                return null;
            Skill skill = hero.GetSkill(skillIndex);
            return skill != null ? skill.ScriptableSkill as T : null;
        }

        /// <summary>
        /// Turns on the child of the effect named after the chosen customization of each upgrade
        /// row ("0".."4"), and turns off the others.
        /// </summary>
        protected void FindAndSetCustomizationForVFX(Transform fx)
        {
            if (fx == null || hero == null || hero.HeroProfileParams == null)
                return;
            var customizations = hero.HeroProfileParams.skillCustomizations;
            int id = skillParent.MyId;
            if (customizations == null || id < 0 || id >= customizations.Length)
                return;
            string chosen = customizations[id].first.ToString();
            foreach (Transform child in fx)
                child.gameObject.SetActive(child.name == chosen || !IsCustomizationName(child.name));
        }

        private static bool IsCustomizationName(string name)
        {
            int value;
            return int.TryParse(name, out value);
        }
    }
}
