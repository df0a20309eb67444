/*
 * Progress is the elapsed time over the cast time, and Update advances it while channeling is set.
 * StartChanneling resets the progress and shows the bar; StopChanneling clears the skill and hides
 * the bar.
 */
using Assets._Manager;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// Channeling bar of the local hero's skill or teleport home: fills over the cast time, then
    /// hides; a cancelled teleport hides it at once.
    /// </summary>
    public class ChannelingHUDItem : HUDElement
    {
        public dfProgressBar ProgressBar;

        public Skill ChanneledSkill { get; private set; }

        private float duration;
        private float elapsed;
        private bool channeling;

        protected override void Start()
        {
            base.Start();
            // The teleport events can only be hooked once the local hero exists, so subscribing
            // waits for onLocalHeroSet.
            PlayerManager.instance.onLocalHeroSet += ListenToTeleport;
        }

        private void ListenToTeleport()
        {
            Hero hero = (Hero)PlayerManager.instance.LocalHero.LocalEntity;
            // A teleport has no skill and starts from zero elapsed time.
            hero.onTeleportStart += (teleporting, before) => StartChanneling(teleporting.TeleportCastTime, null, 0f);
            hero.onTeleportCancel += teleporting => StopChanneling();
        }

        public void StartChanneling(float castTime, Skill skill, float startTime)
        {
            ChanneledSkill = skill;
            duration = castTime;
            // startTime lets a channel that began earlier resume partway: castTime 2 with
            // startTime 0.5 starts the bar at 0.25.
            elapsed = startTime;
            channeling = true;
            UpdateBar();
            Show();
        }

        public void StopChanneling()
        {
            channeling = false;
            ChanneledSkill = null;
            Hide();
        }

        protected virtual void Update()
        {
            if (!channeling)
                return;

            elapsed += Time.deltaTime;
            UpdateBar();

            if (elapsed >= duration)
                StopChanneling();
        }

        private void UpdateBar()
        {
            // A zero or negative cast time shows a full bar instead of dividing by zero, and
            // Update then stops the channel on its next frame.
            if (ProgressBar != null)
                ProgressBar.Value = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        }
    }
}
