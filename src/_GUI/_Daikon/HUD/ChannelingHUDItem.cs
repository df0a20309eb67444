using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// Channeling bar of the local hero's skill: fills over the cast time, then hides.
    /// </summary>
    public class ChannelingHUDItem : HUDElement
    {
        public dfProgressBar ProgressBar;

        public Skill ChanneledSkill { get; private set; }

        private float duration;
        private float elapsed;
        private bool channeling;

        public void StartChanneling(float castTime, Skill skill, float startTime)
        {
            ChanneledSkill = skill;
            duration = castTime;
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
            if (ProgressBar != null)
                ProgressBar.Value = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        }
    }
}
