using System.Collections.Generic;
using UnityEngine;

namespace _GUI._Daikon.HUD.Item
{
    /// <summary>
    /// One button of the skill bar. HUDSkills writes the skill's state into it every frame; the
    /// item shows it: the icon (drawn with the grayscale Shader while the skill can't be used), the
    /// cooldown fill (0..1) and seconds, the missing energy, the queued and target frames, the level
    /// points and the plus button that upgrades the skill.
    /// </summary>
    public class SkillHUDItem : MonoBehaviour
    {
        public SkillHUDItemType type;
        public dfButton iconButton;
        public dfTextureSprite icon;
        public dfControl plus;
        public GameObject plusParticles;
        public dfControl plusTutorialSupport;
        public dfSprite cooldownSprite;
        public dfLabel cooldownLabel;
        public dfLabel manaLabel;
        public dfControl queuedFrame;
        public dfControl targetFrame;
        public List<dfControl> levelPoints = new List<dfControl>();

        private float cooldown;
        private int cooldownCount;
        private bool isActive = true;
        private bool activable = true;
        private bool isOOM;
        private int mana;
        private bool queued;
        private bool target;
        private int level = -1;
        private Shader shader;
        private Material grayscaleMaterial;
        private Material defaultMaterial;
        private bool defaultMaterialKept;

        public Skill Skill { get; set; }

        /// <summary>
        /// The skill's index in the bar; HUDSkills sets it to the array index.
        /// </summary>
        public int Slot { get; set; }

        public dfControl Plus
        {
            get { return plus; }
        }

        public Shader Shader
        {
            get { return shader; }
            set
            {
                shader = value;
                grayscaleMaterial = shader != null ? new Material(shader) : null;
                RefreshIcon();
            }
        }

        public Texture2D Icon
        {
            get { return icon.Texture as Texture2D; }
            set { icon.Texture = value; }
        }

        /// <summary>
        /// Part of the cooldown still to run, from 1 (just used) to 0 (ready).
        /// </summary>
        public float Cooldown
        {
            get { return cooldown; }
            set
            {
                cooldown = Mathf.Clamp01(value);
                if (cooldownSprite != null)
                {
                    cooldownSprite.FillAmount = cooldown;
                    cooldownSprite.IsVisible = cooldown > 0f;
                }
                if (cooldownLabel != null)
                    cooldownLabel.IsVisible = cooldown > 0f;
            }
        }

        /// <summary>
        /// Whole seconds of cooldown left, shown while Cooldown is above 0.
        /// </summary>
        public int CooldownCount
        {
            get { return cooldownCount; }
            set
            {
                cooldownCount = value;
                if (cooldownLabel != null)
                    cooldownLabel.Text = value.ToString();
            }
        }

        /// <summary>
        /// False while the skill has no level or the hero can't act.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive == value)
                    return;
                isActive = value;
                RefreshIcon();
            }
        }

        public bool Activable
        {
            get { return activable; }
            set
            {
                if (activable == value)
                    return;
                activable = value;
                RefreshIcon();
            }
        }

        /// <summary>
        /// Out of energy: the missing amount (Mana) is shown while this is set.
        /// </summary>
        public bool IsOOM
        {
            get { return isOOM; }
            set
            {
                isOOM = value;
                if (manaLabel != null)
                    manaLabel.IsVisible = value;
                RefreshIcon();
            }
        }

        public int Mana
        {
            get { return mana; }
            set
            {
                mana = value;
                if (manaLabel != null)
                    manaLabel.Text = value.ToString();
            }
        }

        public bool isQueued
        {
            get { return queued; }
            set
            {
                queued = value;
                if (queuedFrame != null)
                    queuedFrame.IsVisible = value;
            }
        }

        public bool isTarget
        {
            get { return target; }
            set
            {
                target = value;
                if (targetFrame != null)
                    targetFrame.IsVisible = value;
            }
        }

        public int Level
        {
            get { return level; }
        }

        /// <summary>
        /// Shows one level point per level. With onlyIfChanged the points are left alone when the
        /// level is the one already shown (HUDSkills calls this every frame).
        /// </summary>
        public void SetLevel(int newLevel, bool onlyIfChanged)
        {
            if (onlyIfChanged && newLevel == level)
                return;

            level = newLevel;
            for (int i = 0; i < levelPoints.Count; i++)
            {
                if (levelPoints[i] != null)
                    levelPoints[i].IsVisible = i < level;
            }
        }

        private void RefreshIcon()
        {
            if (icon == null)
                return;

            if (!defaultMaterialKept)
            {
                defaultMaterial = icon.Material;
                defaultMaterialKept = true;
            }

            bool usable = isActive && activable && !isOOM;
            icon.Material = usable || grayscaleMaterial == null ? defaultMaterial : grayscaleMaterial;
        }
    }
}
