/*
 * Options panel with mute toggles for music and for every other sound group, a camera zoom slider
 * and a quit entry. Muting saves each AudioManager volume before setting it to zero, and unmuting
 * writes the saved value back. While the zoom slider is being dragged, the shop's camera lock is
 * held. Update releases the lock once no slider change has arrived for 0.1 s.
 */
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    public class HUDOptions : HUDElement
    {
        public dfControl firstButton;
        private float musicVolume;
        private float announcerVolume;
        private float guiVolume;
        private float soundsVolume;
        private float voiceoversVolume;
        [HideInInspector]
        public bool musicPlaying;
        public bool musicMuted;
        [HideInInspector]
        public bool soundPlaying;
        public bool soundMuted;

        protected override void Start()
        {
            // Start overrides inspector values, so audio always begins unmuted and the panel
            // hidden.
            musicMuted = false;
            musicPlaying = true;
            soundMuted = false;
            soundPlaying = true;
            Hide();
        }

        private float lastZoomDrag;

        private void Update()
        {
            // This runs each frame, so HUDShop.LockCamera stays true only while slider changes
            // keep arriving within 0.1 s of each other.
            if (Time.time - lastZoomDrag > 0.1)
            {
                HUDShop.LockCamera = false;
            }
        }
        public void OnReturnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            HUDShop.LockCamera = false;
            Hide();
        }
        public void OnValueChanged(dfControl control, float value)
        {
            lastZoomDrag = Time.time;
            HUDShop.LockCamera = true;
            Singleton<CameraController>.instance.SetZoomProgress(value);
        }
        public void OnToggleMusicClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Two toggles restore the volume saved at the first one; for example, 0.7 goes to 0
            // and back to 0.7.
            musicMuted = !musicMuted;
            musicPlaying = !musicMuted;
            if (musicMuted)
            {
                musicVolume = Singleton<AudioManager>.instance.VolumeMusic;
                Singleton<AudioManager>.instance.VolumeMusic = 0;
            }
            else
            {
                Singleton<AudioManager>.instance.VolumeMusic = this.musicVolume;
            }
        }
        public void OnToggleSoundClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Sounds, announcer, GUI and voiceover volumes are muted and restored together under
            // the single sound flag.
            soundMuted = !soundMuted;
            soundPlaying = !soundMuted;
            if (soundMuted)
            {
                soundsVolume = Singleton<AudioManager>.instance.VolumeSounds;
                announcerVolume = Singleton<AudioManager>.instance.VolumeAnnouncer;
                guiVolume = Singleton<AudioManager>.instance.VolumeGUI;
                voiceoversVolume = Singleton<AudioManager>.instance.VolumeVoiceovers;
                Singleton<AudioManager>.instance.VolumeSounds = 0;
                Singleton<AudioManager>.instance.VolumeAnnouncer = 0;
                Singleton<AudioManager>.instance.VolumeGUI = 0;
                Singleton<AudioManager>.instance.VolumeVoiceovers = 0;
            }
            else
            {
                Singleton<AudioManager>.instance.VolumeSounds = soundsVolume;
                Singleton<AudioManager>.instance.VolumeAnnouncer = announcerVolume;
                Singleton<AudioManager>.instance.VolumeGUI = guiVolume;
                Singleton<AudioManager>.instance.VolumeVoiceovers = voiceoversVolume;
            }
        }

        public void OnQuitClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Options hides itself before the quit element opens, so the two are not shown
            // together.
            Hide();
            PersistentSingleton<GUIManager>.instance.GameLayout.HudQuit.Show();
        }
        public override void Show()
        {
            base.Show();
            // With a gamepad, focus goes to firstButton so the panel can be navigated without a
            // mouse.
            if (InputManager.InputType == InputType.Pad)
            {
                firstButton.Focus();
            }
        }
        public void Toggle()
        {
            if (IsVisible == false)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }
}
