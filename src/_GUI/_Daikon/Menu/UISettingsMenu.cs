/*
 * Runs the settings menu: audio volumes, screen scale, graphics quality and language. Volumes are
 * saved to PlayerPrefs as raw slider values and scaled per channel when handed to AudioManager;
 * screen scale and quality are skipped on Android. Show builds one flag item per available
 * language and Hide clears them again. Language, screen scale and quality take effect only through
 * OnApply, which stops early if the chosen language can't be loaded offline. A quality change that
 * alters the asset tier asks first, then saves and either clears the cache and quits or recomputes
 * quality.
 */
using Assets._Manager;
using Assets._Others.Tools;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using _GUI._Daikon.Core;
using _GUI._Daikon.Popup;

namespace _GUI._Daikon.Menu
{
    public class UISettingsMenu : UIMenu
    {
        /// <summary>
        /// Set in Awake to the latest instance.
        /// </summary>
        public static UISettingsMenu instance;

        public const int qualityFast = 0;
        public const int qualityOptimal = 1;
        public const int qualityBest = 2;

        public dfPanel qualityPanel;
        public dfPanel screenPanel;

        public List<dfSlider> settingSliders;
        public List<dfControl> settingHighlights;

        public GameObject FlagItemPrefab;
        public dfPanel FlagsParentPanel; 
        public dfPanelFlowLayout FlagsParentLayout;
        public dfPanelFlowLayout SettingsFlowLayout; 

        public dfSlider qualitySlider;
        public dfSlider screenSlider;
        public dfSlider musicSlider;
        public dfSlider soundsSlider;
        
        private Quality defaultQuality;
        /// <summary>
        /// Added to a slider value to get a Quality; slider position 1 stands for defaultQuality.
        /// </summary>
        private int qualityOffset;

        dfControl qualitySliderThumb;

        [HideInInspector]
        public SettingsFlagItem selectedFlagItem;

        [HideInInspector]
        public List<SettingsFlagItem> flagItems = new List<SettingsFlagItem>();

        protected override void Awake()
        {
            base.Awake(); 
            instance = this;
        }

        void Destroy()
        {
            instance = null;
        }

        protected override void Start()
        {
            base.Start();

            if (Application.platform == RuntimePlatform.Android)
            {
                qualityPanel.Hide();
                screenPanel.Hide();

                // With the quality and screen panels hidden, screenSlider and soundsSlider are
                // linked as up/down neighbours, and the flow layout is rerun so the remaining
                // controls are placed again.
                screenSlider.GetComponent<ControlNavigation>().SelectOnUp = soundsSlider;
                soundsSlider.GetComponent<ControlNavigation>().SelectOnDown = screenSlider;

                SettingsFlowLayout.PerformLayout();
            }

            if (PlayerPrefs.HasKey("VolumeMusic"))
            {
                float volume = PlayerPrefs.GetFloat("VolumeMusic");

                // The slider keeps the raw value and music plays at half of it; a saved 0.8 gives
                // VolumeMusic 0.4.
                AudioManager.instance.VolumeMusic = 0.5f * volume;

                musicSlider.Value = volume;
            }

            if (PlayerPrefs.HasKey("VolumeSounds"))
            {
                float volume = PlayerPrefs.GetFloat("VolumeSounds");

                // Sounds and announcer get 90% of the value, GUI and voiceovers all of it.
                AudioManager.instance.VolumeSounds = 0.9f * volume;
                AudioManager.instance.VolumeAnnouncer = 0.9f * volume;
                AudioManager.instance.VolumeGUI = 1f * volume;
                AudioManager.instance.VolumeVoiceovers = 1f * volume;

                soundsSlider.Value = volume;
            }

            if (Application.platform != RuntimePlatform.Android)
            {
                // Restore saved dpi or use calculated one
                if (PlayerPrefs.HasKey("lastDpi"))
                {
                    int savedDpi = PlayerPrefs.GetInt("lastDpi");
                    // The slider holds a ratio to the device dpi: a saved 240 with Screen.dpi 320
                    // gives 0.75. An int divided by a float is float division, so nothing is
                    // truncated.
                    screenSlider.Value = savedDpi/UnityEngine.Screen.dpi;
                }
                else
                {
                    float calculatedDpi = QualityManager.instance.GetCalculatedDpi();
                    screenSlider.Value = calculatedDpi/UnityEngine.Screen.dpi;
                }

                // Set proper quality level
                if (QualityManager.instance.GetLastQuality(ref defaultQuality) == false)
                {
                    defaultQuality = QualityCalculator.CalcQualityForCurrentDevice();
                }

                // defaultQuality has to be set first, from the saved value or the device
                // calculation, because qualityOffset is derived from it.
                RetrievePreviousQuality();
            }
        }

        public override void Hide()
        {
            base.Hide();

            // Flag items are rebuilt on every Show, so Hide empties both the panel and the list;
            // selectedFlagItem is left pointing at an item no longer in flagItems.
            FlagsParentPanel.Clear();
            flagItems.Clear();
        }

        public override void Show()
        {
            base.Show();
            SettingsFlowLayout.PerformLayout();

            var selectedLanguageCode = "EN";
            selectedLanguageCode = LanguageManager.instance.LanguageCode.ToString();

            var available = LanguageManager.instance.availableLanguages;
            var i = 0;
            // Each language gets a new flag item with ZOrder in list order, and the one matching
            // the current LanguageCode is selected.
            foreach (var lang in available)
            {
                var go = (GameObject)Instantiate(FlagItemPrefab);
                var sfi = go.GetComponent<SettingsFlagItem>();
                var control = go.GetComponent<dfControl>();

                sfi.Init(this, lang);

                FlagsParentPanel.AddControl(control);

                if (lang == selectedLanguageCode)
                {
                    sfi.Select();
                }

                flagItems.Add(sfi);
                control.ZOrder = i++;
            }

            FlagsParentLayout.PerformLayout();

            if (PlayerPrefs.HasKey("VolumeMusic"))
            {
                float volume = PlayerPrefs.GetFloat("VolumeMusic");                

                musicSlider.Value = volume;
            }

            if (PlayerPrefs.HasKey("VolumeSounds"))
            {
                float volume = PlayerPrefs.GetFloat("VolumeSounds");                

                soundsSlider.Value = volume;
            }

            // Unlike Start, Show has no calculated fallback: without a saved dpi the slider keeps
            // its current value.
            if (Application.platform != RuntimePlatform.Android)
            {
                // Restore saved dpi
                if (PlayerPrefs.HasKey("lastDpi"))
                {
                    int savedDpi = PlayerPrefs.GetInt("lastDpi");
                    screenSlider.Value = savedDpi/UnityEngine.Screen.dpi;
                }

                RetrievePreviousQuality();
            }
        }

        void RetrievePreviousQuality()
        {
            // Places slider positions around the default: if defaultQuality casts to 3,
            // qualityOffset is 2, and slider values 0, 1 and 2 give qualities 2, 3 and 4.
            qualityOffset = (int) defaultQuality - 1;
            qualitySlider.Value = 1;

            // Set proper quality level
            if (PlayerPrefs.HasKey("ForceQuality"))
            {
                int savedQuality = PlayerPrefs.GetInt("ForceQuality");
                // A saved ForceQuality s puts the slider at 1 - (default - s): with default 3 and
                // saved 2 it lands on 0, which SwitchQuality maps back to 2.
                qualitySlider.Value -= ((int) defaultQuality - savedQuality);
            }
        }
        public void OnQualityValueChanged(dfControl control, float value)
        {
            // For a Hi default, slider 0 is refused; for VeryHi or Best, slider 2 is refused.
            // Either way the slider goes back to 1, the default's own position.
            if ((defaultQuality == Quality.Hi && value == 0) ||
                (defaultQuality == Quality.VeryHi && value == 2) ||
                (defaultQuality == Quality.Best && value == 2))
            {
                qualitySlider.SetValue(1);
                return;
            }
        }

        void OnSwitchQuality()
        {
            UIPopup.instance.Show(UIPopup.PopupType.LOADING);

            StartCoroutine(SwitchQuality());
        }

        IEnumerator SwitchQuality()
        {
            // The slider is read after the one-second wait, so its value at that moment is what
            // gets saved.
            yield return new WaitForSeconds(1f);

            // Save change
            int qualityValue = (int) qualitySlider.Value;
            Quality quality = (Quality)(qualityValue + qualityOffset);
            PlayerPrefs.SetInt("ForceQuality", (int)quality);
            PlayerPrefs.Save();

            // Clear cache if new settings need proper set of assets
            if (QualityManager.CalcAssetQuality(quality) != QualityManager.CalcAssetQuality(QualityManager.instance.GameQuality))
            {
                // When the asset tier changes, the cache is emptied and the application quits,
                // rather than only recomputing quality in place.
                Caching.CleanCache();
                
                Application.Quit();
            }

            QualityManager.instance.ReComputeQuality();

            UIPopup.instance.Hide();
        }

        void OnCancelQuality()
        {
            RetrievePreviousQuality();
        }

        public void OnScreenValueChanged(dfControl control, float value)
        {
        }

        public void OnMusicValueChanged(dfControl control, float value)
        {
            AudioManager.instance.VolumeMusic = 0.5f*value;

            PlayerPrefs.SetFloat("VolumeMusic", value);
            PlayerPrefs.Save();
        }

        public void OnSoundValueChanged(dfControl control, float value)
        {
            AudioManager.instance.VolumeSounds = 0.9f * value;
            AudioManager.instance.VolumeAnnouncer = 0.9f * value;
            AudioManager.instance.VolumeGUI = 1f* value;
            AudioManager.instance.VolumeVoiceovers = 1f * value;

            PlayerPrefs.SetFloat("VolumeSounds", value);
            PlayerPrefs.Save();
        }

        public void ApplySettings()
        {
            // Used by the gamepad navigation; OnApply reads neither argument.
            OnApply(null, null);
        }

        public void OnApply(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // A refused language change stops everything after it, so dpi and quality are not
            // applied either.
            if(!ApplyLocalization()) return;

            if(Application.platform != RuntimePlatform.Android)
            {
                // Inverse of the slider ratio: Screen.dpi 320 and slider 0.75 give 240, and the
                // cast truncates any fraction.
                int curentDpi = (int)(UnityEngine.Screen.dpi * screenSlider.Value);
                QualityManager.instance.SetDpi(curentDpi);
                QualityManager.instance.SaveLastDpi(curentDpi);

                int qualityValue = (int) qualitySlider.Value;
                Quality quality = (Quality)(qualityValue + qualityOffset);

                // Show general request if new settings need new or removed audio assets in cache
                if (QualityManager.CalcAssetQuality(quality) != QualityManager.CalcAssetQuality(QualityManager.instance.GameQuality))
                {
                    // Wait for popup answer
                    UIDialog.OnButtonClick[] buttonDelegates = new UIDialog.OnButtonClick[] {
                        OnSwitchQuality,
                        OnCancelQuality
                    };

                    // The two delegates are handed to the popup for its buttons; nothing is saved
                    // until OnSwitchQuality runs.
                    UIPopup.instance.Show(UIPopup.PopupType.ASSETS_REDOWNLOAD, buttonDelegates, false, false);
                }
                else
                {
                    OnSwitchQuality();
                }
            }
        }

        public bool ApplyLocalization()
        {
            var language = selectedFlagItem.language;
            // Enum.Parse throws if the flag's language string names no dfLanguageCode member.
            var languageCode = (dfLanguageCode)System.Enum.Parse(typeof(dfLanguageCode), language);
            var languageFileName = languageCode + ".csv";
            // If no file for this language is stored and the game is offline, the change is
            // refused and the flag for the current language is selected again.
            if ((!GalmetecPrefs.HasKey(languageFileName, false)) && NetworkManager.isOfflineMode)
            {
                UIPopup.instance.Show(UIPopup.PopupType.CANT_CHANGE_LANGUAGE_OFFLINE);
                foreach (var flagItem in flagItems)
                {
                    if(flagItem.language == LanguageManager.instance.LanguageCode.ToString())
                    {
                        flagItem.Select();
                    }
                }
                return false;
            }

            // The chosen string is saved before NONE is resolved to the system language below, so
            // NONE stays the stored choice.
            PlayerPrefs.SetString("ForcedLanguage", language);
            PlayerPrefs.Save();

            if (languageCode == dfLanguageCode.NONE)
            {
                languageCode = dfLanguageManager.SystemLanguageToLanguageCode(Application.systemLanguage);
            }

            // Loading happens only when the resolved code differs from the current one; on Android
            // a loading popup stays up until LanguageLoaded fires OnLanguageLoad.
            if(languageCode != LanguageManager.instance.LanguageCode)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    UIPopup.instance.Show(UIPopup.PopupType.LOADING);
                    LanguageManager.LanguageLoaded += OnLanguageLoad;
                }
                LanguageManager.instance.LoadLangauge(true, languageCode);
            }

            return true;
        }

        void OnLanguageLoad()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                UIPopup.instance.Hide();
            }

            // The handler removes itself, so each subscription handles one language load.
            LanguageManager.LanguageLoaded -= OnLanguageLoad;
        }

        public void SelectFlag(SettingsFlagItem flagItem)
        {
            // Stores the choice that ApplyLocalization later reads; every other item in flagItems
            // is deselected.
            selectedFlagItem = flagItem;
            foreach(var item in flagItems)
            {
                if (item != selectedFlagItem)
                    item.Deselect();
            }
        }

        public void OnEULAClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            Application.OpenURL("http://game.example/eula/android");
        }

        public void OnPrivacyPolicyClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            Application.OpenURL("http://publisher.example/terms-of-service-privacy-policy/");
        }
        public void OnGameCenterClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (!SocialManager.instance.IsLoggedIn)
            {
                // When not logged in, UseSocial is set and Game Center is opened instead of
                // showing achievements.
                PlayerAccount.UseSocial = true;

                Application.OpenURL("gamecenter:");
            }
            else
            {
                SocialManager.instance.ShowAchievementsUI();
            }
        }

        public void OnGameServicesClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (!SocialManager.instance.IsLoggedIn)
            {
                // Same pattern as OnGameCenterClick, but it logs in through SocialManager instead
                // of opening the app.
                PlayerAccount.UseSocial = true;
                SocialManager.instance.Login();
            }
            else
            {
                SocialManager.instance.ShowAchievementsUI();
            }
        }
    }
}
