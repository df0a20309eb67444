/*
 * Quit confirmation. Show opens the quit popup with the yes and no handlers. Yes raises the static
 * onQuit event for any listeners and then asks the game manager to quit; no just hides the
 * element.
 */
using System;
using _GUI._Daikon.HUD;
using _GUI._Daikon.Popup;

namespace Assets._GUI._Daikon.HUD
{
    public class HUDQuitGame : global::_GUI._Daikon.HUD.HUDElement
    {
        public static event Action onQuit;

        private bool inited;

        protected override void Start()
        {
            Hide();
        }
        public void OnNoClick()
        {
            Hide();
        }
        public void OnYesClick()
        {
            if (onQuit != null)
            {
                onQuit();
            }
            Singleton<Assets.game.GameManager>.instance.QuitGame();
        }
        public override void Show()
        {
            inited = IsVisible;

            base.Show();
            UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_QUIT, new UIDialog.OnButtonClick[] { OnYesClick, OnNoClick }, false, false);
        }
    }
}
