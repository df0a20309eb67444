/*
 * Status panel for one selected entity, showing portrait, health, mana, an experience ring, level,
 * kills, deaths and gold. SelectEntity picks the entity, wires its attack-target and level-up
 * callbacks, and forwards the choice to the skills, boost queue, stats, consumables and target
 * panels. It runs for the local hero whenever PlayerManager announces one. Update then polls the
 * entity each frame and writes to a widget only when that widget's value has changed. While the
 * entity is dead, both bars read zero and the respawn panel receives the remaining time every
 * frame.
 */
using System;
using _GUI._Daikon.Layout;
using _GUI._Daikon.Popup;
using Assets._Manager;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    public class HUDPlayer : HUDElement
    {
        public dfTextureSprite avatar;

        public dfProgressBar HPProgressBar;
        public dfProgressBar ManaProgressBar;
        public dfRadialSprite barXP;
        public dfLabel manaText;
        public dfLabel hpText;
        public dfLabel gold;
        public dfLabel level;
        public dfLabel kills;
        public dfLabel deaths;

        private float lastAvatarClick;

        /// <summary>
        /// selectedHero holds the same object as selectedEntity when that entity is a hero, and
        /// null otherwise; SelectEntity keeps the two in step.
        /// </summary>
        private Assets._Controllable.BasicEntity.IEntityControllable selectedEntity = null;
        private IHeroControllable selectedHero = null;

        /// <summary>
        /// These hold the last maximum values shown. Update compares against them to catch a change
        /// in the maximum even when the ratio stays the same.
        /// </summary>
        public float MaxHP;
        public float MaxMana;
        private int levelValue;
        private int killsValue;
        private int deathsValue;
        private int goldValue;

        public Texture2D Avatar
        {
            get
            {
                // Returns null if the sprite holds a texture that is not a Texture2D.
                return avatar.Texture as Texture2D;
            }
            set
            {
                avatar.Texture = value;
            }
        }

        public float HP
        {
            get
            {
                return HPProgressBar.Value;
            }
            set
            {
                // Each set moves the bar only part of the way. At 60 fps, t is about 0.17, so a
                // drop from 1 to 0.5 first shows about 0.917, and the bar converges as Update
                // keeps setting it; MP and XP ease the same way.
                HPProgressBar.Value = Mathf.Lerp(HPProgressBar.Value, value, 10 * Time.deltaTime);
            }
        }

        public float MP
        {
            get
            {
                return ManaProgressBar.Value;
            }
            set
            {
                ManaProgressBar.Value = Mathf.Lerp(ManaProgressBar.Value, value, 10 * Time.deltaTime);
            }
        }

        public float XP
        {
            get
            {
                return barXP.FillAmount;
            }
            set
            {
                barXP.FillAmount = Mathf.Lerp(barXP.FillAmount, value, 10 * Time.deltaTime);
            }
        }

        public int Level
        {
            get
            {
                return levelValue;
            }
            set
            {
                // Count setters cache the number and rewrite the label text; Update calls them
                // only when the number changed.
                levelValue = value;
                level.Text = value.ToString();
            }
        }

        public int Kills
        {
            get
            {
                return killsValue;
            }
            set
            {
                killsValue = value;
                kills.Text = value.ToString();
            }
        }

        public int Deaths
        {
            get
            {
                return deathsValue;
            }
            set
            {
                deathsValue = value;
                deaths.Text = value.ToString();
            }
        }

        public int Gold
        {
            get
            {
                return goldValue;
            }
            set
            {
                goldValue = value;
                gold.Text = value.ToString();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Singleton<PlayerManager>.instance.onLocalHeroSet += OnLocalHeroSet;
        }

        protected void OnDestroy()
        {
            // The manager may already be gone at teardown, in which case the unsubscribe is
            // skipped.
            if (Singleton<PlayerManager>.instance)
            {
                Singleton<PlayerManager>.instance.onLocalHeroSet -= OnLocalHeroSet;
            }
            if (selectedEntity is Assets._Controllable.BasicEntity.IAttackerControllable)
            {
                ((selectedEntity as Assets._Controllable.BasicEntity.IAttackerControllable).LocalEntity as Assets._Controllable.BasicEntity.Attacker).onAttackTargetChanged -= OnSelectedAttackerTargetChange;
            }
            selectedEntity = null;
        }
        public void SetEnergyType(EnergyType energy)
        {
            ManaProgressBar.ProgressColor = EnergyColors.GetColor32(energy, 1.2f);
        }

        private void Update()
        {
            // Nothing updates until an entity is selected and reports itself inited.
            if (selectedEntity == null || !selectedEntity.Inited)
            {
                return;
            }
            var expProgress = selectedEntity.ExpProgress;

            // Remaps experience progress onto the fill range 0.67 to 0.908: 0 gives 0.67, 0.5
            // gives 0.789 and 1 gives 0.908.
            expProgress = Mathf.Lerp(0.67f, 0.908f, expProgress);

            float hp = selectedEntity.Life / selectedEntity.MaxLife;
            float mana = 0f;
            var kills = 0;
            var deaths = 0;
            if (selectedHero != null)
            {
                // A maximum mana of 2 or less counts as no mana, so the bar reads empty.
                if (selectedHero.MaxMana > 2f)
                {
                    mana = selectedHero.Mana / selectedHero.MaxMana;
                }
                else
                {
                    mana = 0f;
                }
                // The kill count shown includes assists, so 3 kills and 4 assists show 7.
                kills = selectedHero.Score.Kills + selectedHero.Score.Assists;
                deaths = selectedHero.Score.Deaths;
            }
            if (kills != Kills)
            {
                Kills = kills;
            }
            if (deaths != Deaths)
            {
                Deaths = deaths;
            }
            // Death overrides both ratios, so the bars ease down to zero.
            if (selectedEntity.State == Assets._Controllable.BasicEntity.EntityState.Dead)
            {
                mana = 0f;
                hp = 0f;
                if (selectedHero != null)
                {
                    // ShowRespawn truncates to whole seconds, so adding 0.5 makes the display
                    // round. For example, 4.6 s becomes 5.1 and shows 5, while 4.4 s becomes 4.9
                    // and shows 4.
                    var time = TimeSpan.FromSeconds(selectedHero.TimeLeftToRespawn + 0.5f);
                    PersistentSingleton<GUIManager>.instance.GameLayout.HudRespawn.ShowRespawn((float)time.TotalSeconds);
                }
            }
            // The bar and label are rewritten when the ratio drifts by more than 0.0005 or MaxLife
            // changes by more than 0.1. The label shows floored values, so 523.8 of 800 reads
            // "523/800".
            if (Mathf.Abs(HP - hp) > 0.0005f || Mathf.Abs(MaxHP - selectedEntity.MaxLife) > 0.1f)
            {
                HP = hp;
                MaxHP = selectedEntity.MaxLife;
                hpText.Text = Mathf.FloorToInt(selectedEntity.Life) + "/" + Mathf.FloorToInt(selectedEntity.MaxLife);
            }
            if (selectedHero != null)
            {
                if (Mathf.Abs(MP - mana) > 0.0005f || Mathf.Abs(selectedHero.MaxMana - MaxMana) > 0.1f)
                {
                    MP = mana;
                    MaxMana = selectedHero.MaxMana;
                    // The current/max text appears only when maximum mana is above 10; between 2
                    // and 10 the bar fills but the label stays empty.
                    if (selectedHero.MaxMana > 10f)
                    {
                        manaText.Text = Mathf.FloorToInt(selectedHero.Mana) + "/" + Mathf.FloorToInt(selectedHero.MaxMana);
                    }
                    else
                    {
                        manaText.Text = string.Empty;
                    }
                }

                // Cash is truncated for display, so 99.9 shows 99.
                if (this.Gold != (int)selectedHero.Wallet.Cash)
                {
                    Gold = (int)selectedHero.Wallet.Cash;
                }
            }
            if (Level != selectedEntity.Lvl)
            {
                Level = selectedEntity.Lvl;
            }
            if (XP != expProgress)
            {
                XP = expProgress;
            }
        }
        public void OnHeroAvatar()
        {
            if (selectedEntity == null)
            {
                return;
            }
            // A click within 0.5 s of a single click toggles camera centering on the entity, and a
            // single click only pans the camera there. lastAvatarClick is stamped only on single
            // clicks, so further clicks inside that half second keep toggling.
            if (Time.time - lastAvatarClick < 0.5f)
            {
                if (Singleton<CameraController>.instance.CharacterCentering == true)
                {
                    Singleton<CameraController>.instance.CharacterCentering = false;
                }
                else
                {
                    Singleton<CameraController>.instance.SetCenteringOnEntity(selectedEntity, 0f);
                }
            }
            else
            {
                Singleton<CameraController>.instance.SmoothLookAtPoint(selectedEntity.Position);
                lastAvatarClick = Time.time;
            }
        }
        public void OnHeroStats()
        {
            SelectEntity(PlayerManager.instance.LocalHero);
        }

        private void OnLocalHeroSet()
        {
            SelectEntity(PlayerManager.instance.LocalHero);
        }

        public IHeroControllable SelectedHero
        {
            get { return selectedHero; }
        }

        /// <summary>
        /// entity must not be null, because its level, icon and type are read unguarded. Target
        /// changes are followed only for attackers that are not driven by local input. The old
        /// entity's subscription is removed first, under the same test.
        /// </summary>
        public void SelectEntity(Assets._Controllable.BasicEntity.IEntityControllable entity)
        {
            if (selectedEntity is Assets._Controllable.BasicEntity.IAttackerControllable
                && !selectedEntity.Controller.IsLocalInput)
            {
                ((selectedEntity as Assets._Controllable.BasicEntity.IAttackerControllable).LocalEntity as Assets._Controllable.BasicEntity.Attacker).onAttackTargetChanged -= OnSelectedAttackerTargetChange;
            }

            selectedEntity = entity;


            if (selectedEntity is Assets._Controllable.BasicEntity.IAttackerControllable
                && !selectedEntity.Controller.IsLocalInput)
            {
                ((selectedEntity as Assets._Controllable.BasicEntity.IAttackerControllable).LocalEntity as Assets._Controllable.BasicEntity.Attacker).onAttackTargetChanged += OnSelectedAttackerTargetChange;
            }

            Show();
            selectedEntity = entity;
            // The selection is forwarded to the skills panel and boost queue before this panel
            // fills its own widgets.
            HUDSkills.instance.SelectEntity(selectedEntity);
            UIGameLayout.instance.BoostQueue.SelectEntity(selectedEntity);

            if (selectedEntity.Lvl == 0)
            {
                level.Hide();
            }
            else
            {
                level.Show();
            }
            Avatar = selectedEntity.Icon;
            // For an entity that is not an attacker, the conditional cast yields null, so the
            // target panel is cleared.
            PersistentSingleton<GUIManager>.instance.GameLayout.HudTarget.Target = (selectedEntity as Assets._Controllable.BasicEntity.IAttackerControllable)?.AttackTarget;
            if (selectedEntity.EntityType == Assets._Controllable.BasicEntity.EType.Hero)
            {
                // The level-up handler is moved from the previous hero to the new one, so at most
                // one hero notifies this panel.
                if (selectedHero != null)
                {
                    selectedHero.LocalEntity.RemoveOnLevelUpDelegate(OnSelectedHeroLevelUp);
                }
                selectedHero = selectedEntity as IHeroControllable;
                selectedHero.LocalEntity.AddOnLevelUpDelegate(OnSelectedHeroLevelUp);
                SetEnergyType(selectedHero.SkillEnergyType);
                gold.Show();
            }
            else
            {
                if (selectedHero != null)
                {
                    selectedHero.LocalEntity.RemoveOnLevelUpDelegate(OnSelectedHeroLevelUp);
                    selectedHero = null;
                }
            }

            // Without a hero, the mana bar is emptied directly, bypassing the eased setter, and
            // gold is hidden.
            if (selectedHero == null)
            {
                ManaProgressBar.Value = 0f;
                this.manaText.Text = string.Empty;
                gold.Hide();
            }
            // The stats and consumables panels receive the hero, or null when the entity is not a
            // hero.
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDStats.SetSelectedHero(selectedHero);
            PersistentSingleton<GUIManager>.instance.GameLayout.HudConsumables.SelectHero(selectedHero);
        }

        private void OnSelectedAttackerTargetChange(Assets._Controllable.BasicEntity.IAttackerControllable attacker, Assets._Controllable.BasicEntity.IEntityControllable target)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HudTarget.Target = target;
        }

        private void OnSelectedHeroLevelUp(Assets._Controllable.BasicEntity.IEntityControllable entity)
        {
            // The level-up sound and the skill plus-button refresh happen only for the hero under
            // local control.
            if (selectedHero.IsControlledByLocalInput)
            {
                Singleton<AudioManager>.instance.PlayGUI(GUIAudioEventCode.HERO_LEVELUP);
                if (PersistentSingleton<GUIManager>.instance.GameLayout)
                {
                    PersistentSingleton<GUIManager>.instance.GameLayout.HUDSkills.UpdateSkillPlusButtons();
                }
            }
        }

        public void OnShowStatsClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            ToggleStats();
        }
        public void ToggleStats()
        {
            var heroStats = PersistentSingleton<GUIManager>.instance.GameLayout.HUDStats;
            if (heroStats.IsVisible)
            {
                heroStats.Hide();
            }
            else
            {
                heroStats.Show();
            }
        }
    }
}
