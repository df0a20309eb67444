/*
 * Records the latest capture report for a conquest point, and shows the progress bar only while a
 * capture is partway done.
 */
using Assets._Client;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// Capture progress of the conquest point being captured: shown while the progress is between 0
    /// and 1.
    /// </summary>
    public class HUDConquest : HUDElement
    {
        public dfProgressBar ProgressBar;

        public Team CurrentTeam { get; private set; }
        public Team CapturingTeam { get; private set; }
        public Vector3 ConquestPosition { get; private set; }

        public void SetProgress(Team currentTeam, float progress, Vector3 position, Team capturingTeam)
        {
            CurrentTeam = currentTeam;
            CapturingTeam = capturingTeam;
            ConquestPosition = position;

            // Clamping means a raw 1.3 fills the bar, but the visibility test below uses the
            // unclamped value.
            if (ProgressBar != null)
                ProgressBar.Value = Mathf.Clamp01(progress);

            // For example, 0.4 shows the bar; 0, 1 or anything outside that range hides it.
            if (progress > 0f && progress < 1f)
                Show();
            else
                Hide();
        }
    }
}
