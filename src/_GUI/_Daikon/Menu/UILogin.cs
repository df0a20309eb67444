/*
 * Login menu for the mobile panel. It pre-fills a generated player name and passes the entered
 * name to the LoginState obtained in Initialize. It can also open a quit confirmation popup. Focus
 * is moved to the OK button one frame late, so the control is focused after the panel has been
 * shown.
 */
using Assets._Debug;
using Assets._GUI;
using Assets._GUI._Daikon.Menu.Social;
using Daikon.DaikonUnitySystemWrapper;
using System;
using System.Collections;
using UnityEngine;
using Daikon.DaikonUI;
using _GUI._Daikon.Popup;

namespace _GUI._Daikon.Menu
{
    public class UILogin : _GUI._Daikon.Core.UIMenu
    {
        public static UILogin instance;

        public dfPanel panelMobile;

        public dfTextbox textFieldUsernameMobile;

        public dfButton buttonOK;

        string _username, _udid;

        LoginState _loginState;

        bool textReset;

        protected override void Awake()
        {
            base.Awake();

            instance = this;

            // Random.Range with ints excludes the upper bound, so the default name runs from
            // "Player0000" to "Player9998". Example: 42 gives "Player0042".
            textFieldUsernameMobile.Text = "Player" + UnityEngine.Random.Range(0, 9999).ToString("0000");
            // The selection highlight stays transparent while the generated name is shown; the
            // first edit makes it visible.
            textFieldUsernameMobile.SelectionBackgroundColor = new Color(0, 0, 0, 0);

            textFieldUsernameMobile.TextChanged += TextFieldUsernameMobileOnTextChanged;

        }

        void TextFieldUsernameMobileOnTextChanged(dfControl control, string value)
        {
            // textReset makes the color change happen only on the first text change.
            if (!textReset)
            {
                textReset = true;
                textFieldUsernameMobile.SelectionBackgroundColor = new Color(1f, 1f, 1f, 0.2f);
            }
        }

        void OnDestroy()
        {
            instance = null;

            textFieldUsernameMobile.TextChanged -= TextFieldUsernameMobileOnTextChanged;
        }

        public override void Initialize()
        {
            base.Initialize();

            // OnOK relies on this cast, so Initialize must run before the OK button is used, and
            // the game state must be a LoginState.
            _loginState = this.GameState as LoginState;
        }

        public void ShowPanelMobile()
        {
            panelMobile.Show();

            FocusButtonOK();
        }


        void FocusButtonOK()
        {
            StartCoroutine(FocusControl(buttonOK));
        }

        IEnumerator FocusControl(dfControl control)
        {
            // Waiting until the end of the frame lets the newly shown panel finish its update
            // before the button takes focus.
            yield return new WaitForEndOfFrame();

            control.Focus();
        }

        public override void Hide()
        {
            panelMobile.Hide();

            base.Hide();
        }

        public void OnOK(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // An empty or null name is ignored, so the OK button does nothing until a name is
            // entered.
            if (textFieldUsernameMobile.Text.IsEmptyOrNull())
                return;

            _loginState.SetPlayerName(textFieldUsernameMobile.Text);

        }

        public void OnEULAClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            Application.OpenURL("http://game.example/eula/android");
        }

        public void ToggleQuitGame()
        {
            // The quit prompt opens only while this login menu is visible and no other popup is
            // up. This keeps repeated key presses from stacking dialogs.
            if (IsVisible && !_GUI._Daikon.Popup.UIPopup.instance.IsVisible)
            {

                // The callback array maps to the popup's buttons: the first quits the application
                // and the second has no action. FocusButtonOK is handed to the popup separately.
                _GUI._Daikon.Popup.UIDialog.OnButtonClick[] callback = new _GUI._Daikon.Popup.UIDialog.OnButtonClick[]
                {
                    OnYesClick,
                    null,
                };

                UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_QUIT, callback, FocusButtonOK, false, false);

            }
        }

        public void OnYesClick()
        {
            Application.Quit();
        }
    }
}
