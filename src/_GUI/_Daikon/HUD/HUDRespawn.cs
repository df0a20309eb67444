/*
 * Respawn countdown, called every frame by HUDPlayer while its hero is dead. The first call while
 * hidden shows the panel and starts the Display coroutine. Later calls only store the newest time
 * for Display to pick up on its next tick. The panel hides when the count runs out or the selected
 * hero is alive again.
 */
using System.Collections;
using Assets._Manager;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    public class HUDRespawn : HUDElement
    {
        private const float TimeTick = 1f;
        public dfLabel counterLabel;
        public dfButton shopButton;

        private int timeInSeconds;

        protected override void Start()
        {
            Hide();
        }
        private int newTimeInSeconds = 0;

        public void ShowRespawn(float time)
        {
            newTimeInSeconds = (int)time;
            if (this.IsVisible == false)
            {
                this.timeInSeconds = (int)time;
                // -1 marks that no newer time is pending.
                newTimeInSeconds = -1;
                Show();
                StartCoroutine(this.Display());
            }
            // The shop button appears outside DeathMatch while the match summary is not showing.
            if (Singleton<Assets.maps.MapManager>.instance.LastLoadedMap.gameMode != GameMode.DeathMatch &&
                !PersistentSingleton<GUIManager>.instance.GameLayout.HUDSummary.IsVisible)
            {
                shopButton.Show();
            }
        }
        IEnumerator Display()
        {
            while (timeInSeconds > 0)
            {
                SetupTime(timeInSeconds);
                
                // The resurrect sound starts on the last displayed second unless it is already
                // playing.
                if (Mathf.FloorToInt(timeInSeconds) == 1 &&
                    Singleton<AudioManager>.instance.IsGUIPlaying(GUIAudioEventCode.HERO_RESURRECT) == false)
                {
                    Singleton<AudioManager>.instance.PlayGUI(GUIAudioEventCode.HERO_RESURRECT);
                }
                yield return new WaitForSeconds(TimeTick);
                // A pending time that differs from the count replaces it; otherwise the count
                // drops by one. For example, a count of 5 with 8 pending jumps to 8, and with none
                // pending it becomes 4.
                if (newTimeInSeconds >= 0 && newTimeInSeconds != timeInSeconds)
                {
                    timeInSeconds = newTimeInSeconds;
                    newTimeInSeconds = -1;
                }
                else
                {
                    timeInSeconds--;
                }
                var hero = PersistentSingleton<GUIManager>.instance.GameLayout.HudPlayer.SelectedHero;

                if (hero != null && hero.State != Assets._Controllable.BasicEntity.EntityState.Dead)
                {
                    break;
                }
            }
            Hide();
        }
        private void SetupTime(int time)
        {
            counterLabel.Text = Mathf.FloorToInt(time).ToString();
        }
    }
}
