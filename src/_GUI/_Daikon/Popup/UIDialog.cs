/*
 * A single modal dialog with a message and up to three buttons, reached through a static instance.
 * Show sets the text, clears all button handlers and captures the focused control. It then lays
 * out either the center button or the left/right pair for the requested DialogType and stores the
 * caller's delegates for them. Every button click goes through one shared handler that hides the
 * dialog before running the matching delegate. Hide restores the captured focus, releases the
 * overlap lock and calls the hide handler passed to the last Show.
 */
using UnityEngine;
using System.Collections;
using _GUI._Daikon.Core;

namespace _GUI._Daikon.Popup
{
    public class UIDialog : UIElement
    {
        /// <summary>
        /// Set in Awake; OnDestroy clears it only if it still points at this dialog, so destroying
        /// an older dialog does not unregister a newer one.
        /// </summary>
        public static UIDialog instance;

        /// <summary>
        /// Each value selects a button layout in Show; NONE and any unlisted value show the message
        /// with no buttons.
        /// </summary>
        public enum DialogType
        {
            NONE = 0,
            OK = 1,
            CANCEL_OK = 2,
            QUIT = 3,
            CANCEL_RETRY = 4,
            OK_RETRY = 5,
            CLOSE_OK = 6,
            LOADING = 7,
            RETRY = 8,
            RETRY_OFFLINE = 9,
            CHANGE_MODE_OR_SEARCH = 10,
            YES_NO = 11,
            PURCHASE = 12,
            OK_SHOP = 13,
            RECONNECT = 14,
            OPEN_UPDATE_PLAY_GAMES = 15,
        }

        public delegate void OnButtonClick();
        public delegate void OnDialogHide();

        public DialogType currentType = DialogType.NONE;
        public dfButton buttonLeft;
        public dfButton buttonCenter;
        public dfButton buttonRight;

        /// <summary>
        /// Fetched from the buttons in Awake; the left/right pair is relinked for each two-button
        /// layout.
        /// </summary>
        ControlNavigation leftControlNavigation;
        ControlNavigation centerControlNavigation;
        ControlNavigation rightControlNavigation;

        /// <summary>
        /// Replaced on every full Show and not cleared by Hide, so it fires on each Hide until the
        /// next Show sets another one.
        /// </summary>
        OnDialogHide onDialogHide;

        /// <summary>
        /// Cleared at the start of each Show, so only delegates passed to the current Show can run.
        /// </summary>
        OnButtonClick currentButtonLeftDelegate;
        OnButtonClick currentButtonCenterDelegate;
        OnButtonClick currentButtonRightDelegate;

        public dfLabel textMessage;

        public GameObject preloader;
        public dfControl FullScreenBackground;

        /// <summary>
        /// When a Show passes doNotOverlap true, later Show calls are refused until Hide clears the
        /// flag.
        /// </summary>
        bool DoNotOverlap;
        /// <summary>
        /// Captured in Show before a button takes pad focus, and handed back in Hide.
        /// </summary>
        dfControl _lastFocusedControl;

        protected override void Awake()
        {
            base.Awake();

            instance = this;

            // Hide runs here while no focus is captured and no hide handler is set, so it only
            // hides the dialog and its background.
            Hide();

            leftControlNavigation = buttonLeft.GetComponent<ControlNavigation>();
            centerControlNavigation = buttonCenter.GetComponent<ControlNavigation>();
            rightControlNavigation = buttonRight.GetComponent<ControlNavigation>();

            // All three buttons share buttonsDelegate, which tells them apart by the clicked
            // control.
            buttonLeft.Click += buttonsDelegate;
            buttonCenter.Click += buttonsDelegate;
            buttonRight.Click += buttonsDelegate;
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        void ClearButtonDelegates()
        {
            currentButtonLeftDelegate = null;
            currentButtonCenterDelegate = null;
            currentButtonRightDelegate = null;
        }

        /// <summary>
        /// Both shorter overloads forward with no hide handler and the overlap lock left off.
        /// </summary>
        public void Show(string text, DialogType type, bool displayFullScreenBackground = false)
        {
            Show(text, type, null, null, displayFullScreenBackground);
        }

        public void Show(string text, DialogType type, OnButtonClick[] buttonDelegates, bool displayFullScreenBackground = false)
        {
            Show(text, type, buttonDelegates, null, displayFullScreenBackground);
        }

        public void Show(string text, DialogType type, OnButtonClick[] buttonDelegates, OnDialogHide hideHandler, bool displayFullScreenBackground = false, bool doNotOverlap = false)
        {
            // The check runs before any state is touched, so a refused call leaves the current
            // dialog and its handlers unchanged; a call that passes sets the lock to its own flag.
            // For example, Show with doNotOverlap true followed by any other Show logs a warning
            // and returns until Hide runs.
            if (DoNotOverlap)
            {
                Debug.LogWarning("You can't overlap current dialog");
                return;
            }
            else
            {
                DoNotOverlap = doNotOverlap;
            }

            textMessage.Text = text;
            textMessage.Show();

            onDialogHide = hideHandler;

            currentType = type;

            // Handlers from the previous dialog are dropped before the layout below stores new
            // ones.
            ClearButtonDelegates();

            Show();

            if (displayFullScreenBackground)
            {
                FullScreenBackground.Show();
            }

            // The preloader is turned off for every type; only LOADING turns it back on.
            if (preloader != null)
            {
                preloader.SetActive(false);
            }

            // All buttons are hidden first, and each layout then shows only the ones it needs.
            HideButtons();

            // Taken before FocusButton moves focus to a dialog button, so Hide can return focus to
            // the control that had it before.
            _lastFocusedControl = dfGUIManager.GetFocusedControl();

            // Single-button types use the center button with delegate index 0, and two-button
            // types use left and right with indices 0 and 1. PURCHASE is the only type that asks
            // for a green right button.
            switch (type)
            {
                case DialogType.OK:
                    PrepareMiddleButton(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_OK);
                    break;

                case DialogType.QUIT:
                    PrepareMiddleButton(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_QUIT);
                    break;

                case DialogType.RETRY:
                    PrepareMiddleButton(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_RETRY);
                    break;

                case DialogType.CANCEL_RETRY:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_CANCEL, Assets._Manager.LocalizationKey.POPUP_BUTTON_RETRY);
                    break;

                case DialogType.CLOSE_OK:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_CLOSE, Assets._Manager.LocalizationKey.POPUP_BUTTON_OK);
                    break;

                case DialogType.CANCEL_OK:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_CANCEL, Assets._Manager.LocalizationKey.POPUP_BUTTON_OK);
                    break;

                case DialogType.OK_RETRY:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_OK, Assets._Manager.LocalizationKey.POPUP_BUTTON_RETRY);
                    break;

                case DialogType.CHANGE_MODE_OR_SEARCH:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_CHANGE_MODE, Assets._Manager.LocalizationKey.POPUP_BUTTON_KEEP_SEARCHING);
                    break;

                case DialogType.YES_NO:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_YES, Assets._Manager.LocalizationKey.POPUP_BUTTON_NO);
                    break;

                case DialogType.PURCHASE:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_NO, Assets._Manager.LocalizationKey.POPUP_BUTTON_YES, true);
                    break;

                case DialogType.OK_SHOP:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_OK, Assets._Manager.LocalizationKey.POPUP_BUTTON_SHOP);
                    break;

                case DialogType.RETRY_OFFLINE:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_RETRY, Assets._Manager.LocalizationKey.POPUP_BUTTON_OFFLINE);
                    break;

                case DialogType.RECONNECT:
                    PrepareMiddleButton(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_RECONNECT);
                    break;

                case DialogType.LOADING:
                    preloader.SetActive(true);
                    break;

                case DialogType.OPEN_UPDATE_PLAY_GAMES:
                    PrepareLeftRightButtons(buttonDelegates, Assets._Manager.LocalizationKey.POPUP_BUTTON_OK, Assets._Manager.LocalizationKey.POPUP_BUTTON_UPDATE_PLAY_GAMES);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the localized labels, recolours the right button's sprites, shows both buttons,
        /// stores the delegates and links navigation. A non-null delegate array needs at least two
        /// entries.
        /// </summary>
        void PrepareLeftRightButtons(OnButtonClick[] buttonDelegates, Assets._Manager.LocalizationKey left, Assets._Manager.LocalizationKey right, bool green = false)
        {
            buttonLeft.Text = Assets._Manager.LanguageManager.GetLocalizedString(left);
            buttonRight.Text = Assets._Manager.LanguageManager.GetLocalizedString(right);

            // Swaps by substring in the sprite names. Green turns every "red" in the right
            // button's background and focus sprite names into "green", and the other branch
            // reverses that, so a green button left by PURCHASE turns red again on the next
            // two-button dialog.
            if (green)
            {
                buttonRight.BackgroundSprite = buttonRight.BackgroundSprite.Replace("red", "green");
                buttonRight.FocusSprite = buttonRight.FocusSprite.Replace("red", "green");
            }
            else
            {
                buttonRight.BackgroundSprite = buttonRight.BackgroundSprite.Replace("green", "red");
                buttonRight.FocusSprite = buttonRight.FocusSprite.Replace("green", "red");
            }

            buttonRight.IsVisible = buttonLeft.IsVisible = true;
            
            if(buttonDelegates != null)
            { 
                currentButtonLeftDelegate = buttonDelegates[0];
                currentButtonRightDelegate = buttonDelegates[1];
            }

            // Each button points to the other in both directions, so pad left or right always
            // toggles between the pair.
            leftControlNavigation.SelectOnLeft = leftControlNavigation.SelectOnRight = buttonRight;
            rightControlNavigation.SelectOnLeft = rightControlNavigation.SelectOnRight = buttonLeft;

            // Pad users start on the right button.
            if (InputManager.InputType == InputType.Pad)
            {
                StartCoroutine(FocusButton(buttonRight));
            }
        }

        void PrepareMiddleButton(OnButtonClick[] buttonDelegates, Assets._Manager.LocalizationKey middle)
        {
            // Only the first entry of the array is used.
            if(buttonDelegates != null)
                currentButtonCenterDelegate = buttonDelegates[0];

            buttonCenter.Text = Assets._Manager.LanguageManager.GetLocalizedString(middle);
            buttonCenter.IsVisible = true;

            if (InputManager.InputType == InputType.Pad)
            {
                StartCoroutine(FocusButton(buttonCenter));
            }
        }

        /// <summary>
        /// Focus is deferred to the end of the current frame, after this Show has made the button
        /// visible.
        /// </summary>
        IEnumerator FocusButton(dfControl button)
        {
            yield return new WaitForEndOfFrame();

            button.Focus();
        }

        void HideButtons()
        {
            buttonLeft.IsVisible = buttonCenter.IsVisible = buttonRight.IsVisible = false;
        }

        /// <summary>
        /// The order matters. Focus is handed back first, then the overlap lock is released so a
        /// hide handler or button delegate can open a new dialog. The element and its background
        /// are hidden next, and the hide handler runs last.
        /// </summary>
        public override void Hide()
        {
            if(_lastFocusedControl != null)
                dfGUIManager.SetFocus(_lastFocusedControl);

            DoNotOverlap = false;

            base.Hide();

            if (FullScreenBackground != null)
            {
                FullScreenBackground.Hide();
            }

            if (onDialogHide != null)
            {
                onDialogHide();
            }
        }

        /// <summary>
        /// The Used flag makes the handler act once per click event. The dialog is hidden, and its
        /// hide handler has run, before the button delegate is called. A delegate that calls Show
        /// again is therefore not refused by the overlap lock, and its new dialog is not hidden
        /// afterwards.
        /// </summary>
        void buttonsDelegate(dfControl control, dfMouseEventArgs args)
        {
            if(args.Used)
                return;
            
            args.Use();

            Hide();

            // Only the delegate that matches the clicked button runs; a null delegate just leaves
            // the dialog closed.
            if (control.Equals(buttonCenter) && currentButtonCenterDelegate != null)
            {
                currentButtonCenterDelegate();
            }

            if (control.Equals(buttonLeft) && currentButtonLeftDelegate != null)
            {
                currentButtonLeftDelegate();
            }

            if (control.Equals(buttonRight) && currentButtonRightDelegate != null)
            {
                currentButtonRightDelegate();
            }
        }

        /// <summary>
        /// Returns false for NONE, QUIT, LOADING, RETRY, RETRY_OFFLINE, CHANGE_MODE_OR_SEARCH,
        /// RECONNECT and OPEN_UPDATE_PLAY_GAMES, and true for the eight types listed.
        /// </summary>
        public bool IsDisposable()
        {
            return currentType == DialogType.CANCEL_OK ||
                   currentType == DialogType.CANCEL_RETRY ||
                   currentType == DialogType.CLOSE_OK ||
                   currentType == DialogType.YES_NO ||
                   currentType == DialogType.OK ||
                   currentType == DialogType.OK_RETRY ||
                   currentType == DialogType.OK_SHOP ||
                   currentType == DialogType.PURCHASE;
        }
    }
}
