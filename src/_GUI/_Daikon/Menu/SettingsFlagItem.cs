using _GUI._Daikon.Core;

namespace _GUI._Daikon.Menu
{
    /// <summary>
    /// One language flag of the settings menu. Clicking it (or Select) marks it as the chosen
    /// language through UISettingsMenu.SelectFlag, which deselects the others; the pad navigation
    /// highlights it separately.
    /// </summary>
    public class SettingsFlagItem : UIElement
    {
        public dfLabel languageLabel;
        public dfControl selectedFrame;
        public dfControl highlightFrame;

        /// <summary>
        /// The dfLanguageCode name of the language, as LanguageManager.availableLanguages lists it.
        /// </summary>
        public string language;

        private UISettingsMenu settingsMenu;

        public bool IsSelected { get; private set; }

        public void Init(UISettingsMenu menu, string lang)
        {
            if (settingsMenu == null && Control != null)
                Control.Click += OnClick;

            settingsMenu = menu;
            language = lang;
            if (languageLabel != null)
                languageLabel.Text = lang;
            Deselect();
            DeHighlight();
        }

        private void OnDestroy()
        {
            if (settingsMenu != null && Control != null)
                Control.Click -= OnClick;
        }

        public void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            Select();
        }

        public void Select()
        {
            IsSelected = true;
            if (selectedFrame != null)
                selectedFrame.Show();
            if (settingsMenu != null)
                settingsMenu.SelectFlag(this);
        }

        public void Deselect()
        {
            IsSelected = false;
            if (selectedFrame != null)
                selectedFrame.Hide();
        }

        public void Highlight()
        {
            if (highlightFrame != null)
                highlightFrame.Show();
        }

        public void DeHighlight()
        {
            if (highlightFrame != null)
                highlightFrame.Hide();
        }
    }
}
