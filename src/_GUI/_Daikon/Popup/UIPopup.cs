/*
 * Maps each PopupType to a localization key and a UIDialog button layout, then drives the single
 * UIDialog.instance. Show looks up the entry, localizes its text and passes it to the dialog with
 * the caller's delegates. It records the popup and dialog type only when the dialog afterwards
 * really shows that type. Hide clears both records before hiding the dialog.
 * IsCurrentPopupBlocking reads the recorded dialog type, while CurrentPopupType also checks that
 * the dialog is still visible, so a dialog closed elsewhere reads as NONE.
 */
using System.Collections.Generic;
using Assets._Manager;
using UnityEngine;

namespace _GUI._Daikon.Popup
{
    /// <summary>
    /// The game's standard popups: each PopupType has its text and its UIDialog buttons, and is
    /// shown through the shared UIDialog. CurrentPopupType is NONE while no popup is shown.
    /// </summary>
    public class UIPopup
    {
        /// <summary>
        /// Every value except NONE has an entry in the popups table. A new value needs one too, or
        /// Show logs an error and shows nothing; Show(NONE) already behaves that way.
        /// </summary>
        public enum PopupType
        {
            NONE,
            CONNECTING_DB,
            RETRIEVING_DATA,
            CONNECTING_ROOM,
            RECONNECTING_ROOM,
            LOADING,
            OFFLINE_MODE,
            NO_PREFS_FOR_ONLINE_PLAY,
            CANT_CONNECT,
            ROOM_FULL,
            ROOM_ALREADY_EXISTS,
            NO_AVAILABLE_SERVERS,
            DISCONNECTED,
            CRITICAL_SERVER_ERROR,
            CRITICAL_SERVER_ERROR_OFFLINE,
            RECONNECT_REQUEST,
            GAME_ENDED,
            PLAYER_NAME_EXISTS,
            CANT_CREATE_ACCOUNT,
            INVALID_USERNAME,
            USERNAME_NULL_OR_EMPTY,
            USERNAME_TOO_LONG,
            USERNAME_TOO_SHORT,
            ID_CONFLICT,
            NOT_ENOUGH_DISK_SPACE,
            UPDATE_BY_3G,
            DOWNLOAD_FAIL,
            NEW_VERSION_AVAILABLE,
            ASSETS_REDOWNLOAD,
            DO_YOU_WANT_TO_QUIT,
            DO_YOU_WANT_TO_PLAY_COOP,
            DO_YOU_WANT_TO_PLAY_SOLO,
            DO_YOU_WANT_TO_GO_TO_SHOP,
            GO_TO_WEBPAGE,
            PARTY_CANCELED,
            CANT_CHANGE_LANGUAGE_OFFLINE
        }

        /// <summary>
        /// Several popup types may share a key. CONNECTING_DB and CONNECTING_ROOM share text and
        /// layout, while CRITICAL_SERVER_ERROR and its OFFLINE variant share text but use different
        /// buttons.
        /// </summary>
        class PopupInfo
        {
            public LocalizationKey Text;
            public UIDialog.DialogType DialogType;

            public PopupInfo(LocalizationKey text, UIDialog.DialogType dialogType)
            {
                Text = text;
                DialogType = dialogType;
            }
        }

        /// <summary>
        /// Text and buttons of each popup. The button order follows the callers' delegates: for two
        /// buttons, delegate 0 is the left one and delegate 1 the right one.
        /// </summary>
        static readonly Dictionary<PopupType, PopupInfo> popups = new Dictionary<PopupType, PopupInfo>
        {
            { PopupType.CONNECTING_DB, new PopupInfo(LocalizationKey.POPUP_CONNECTING, UIDialog.DialogType.LOADING) },
            { PopupType.RETRIEVING_DATA, new PopupInfo(LocalizationKey.POPUP_RETRIEVING_DATA, UIDialog.DialogType.LOADING) },
            { PopupType.CONNECTING_ROOM, new PopupInfo(LocalizationKey.POPUP_CONNECTING, UIDialog.DialogType.LOADING) },
            { PopupType.RECONNECTING_ROOM, new PopupInfo(LocalizationKey.POPUP_RECONNECTING_ROOM, UIDialog.DialogType.LOADING) },
            { PopupType.LOADING, new PopupInfo(LocalizationKey.POPUP_LOADING, UIDialog.DialogType.LOADING) },
            { PopupType.OFFLINE_MODE, new PopupInfo(LocalizationKey.POPUP_OFFLINE_MODE, UIDialog.DialogType.OK) },
            { PopupType.NO_PREFS_FOR_ONLINE_PLAY, new PopupInfo(LocalizationKey.POPUP_NO_PREFS_IN_ONLINE_MODE, UIDialog.DialogType.QUIT) },
            { PopupType.CANT_CONNECT, new PopupInfo(LocalizationKey.POPUP_CANT_CONNECT, UIDialog.DialogType.OK) },
            { PopupType.ROOM_FULL, new PopupInfo(LocalizationKey.POPUP_ROOM_FULL, UIDialog.DialogType.OK) },
            { PopupType.ROOM_ALREADY_EXISTS, new PopupInfo(LocalizationKey.POPUP_ROOM_ALREADY_EXISTS, UIDialog.DialogType.OK) },
            { PopupType.NO_AVAILABLE_SERVERS, new PopupInfo(LocalizationKey.POPUP_NO_AVAILABLE_SERVERS, UIDialog.DialogType.OK) },
            { PopupType.DISCONNECTED, new PopupInfo(LocalizationKey.POPUP_DISCONNECTED, UIDialog.DialogType.OK) },
            { PopupType.CRITICAL_SERVER_ERROR, new PopupInfo(LocalizationKey.POPUP_CRITICAL_SERVER_ERROR, UIDialog.DialogType.RETRY) },
            { PopupType.CRITICAL_SERVER_ERROR_OFFLINE, new PopupInfo(LocalizationKey.POPUP_CRITICAL_SERVER_ERROR, UIDialog.DialogType.RETRY_OFFLINE) },
            { PopupType.RECONNECT_REQUEST, new PopupInfo(LocalizationKey.POPUP_RECONNECT_REQUEST, UIDialog.DialogType.CANCEL_OK) },
            { PopupType.GAME_ENDED, new PopupInfo(LocalizationKey.POPUP_GAME_ENDED, UIDialog.DialogType.OK) },
            { PopupType.PLAYER_NAME_EXISTS, new PopupInfo(LocalizationKey.POPUP_PLAYER_NAME_EXISTS, UIDialog.DialogType.OK) },
            { PopupType.CANT_CREATE_ACCOUNT, new PopupInfo(LocalizationKey.POPUP_CANT_CREATE_ACCOUNT, UIDialog.DialogType.OK) },
            { PopupType.INVALID_USERNAME, new PopupInfo(LocalizationKey.POPUP_INVALID_USERNAME, UIDialog.DialogType.OK) },
            { PopupType.USERNAME_NULL_OR_EMPTY, new PopupInfo(LocalizationKey.POPUP_USERNAME_NULL_OR_EMPTY, UIDialog.DialogType.OK) },
            { PopupType.USERNAME_TOO_LONG, new PopupInfo(LocalizationKey.POPUP_USERNAME_TOO_LONG, UIDialog.DialogType.OK) },
            { PopupType.USERNAME_TOO_SHORT, new PopupInfo(LocalizationKey.POPUP_USERNAME_TOO_SHORT, UIDialog.DialogType.OK) },
            { PopupType.ID_CONFLICT, new PopupInfo(LocalizationKey.POPUP_ID_CONFLICT, UIDialog.DialogType.OK) },
            { PopupType.NOT_ENOUGH_DISK_SPACE, new PopupInfo(LocalizationKey.POPUP_NOT_ENOUGH_DISK_SPACE, UIDialog.DialogType.QUIT) },
            { PopupType.UPDATE_BY_3G, new PopupInfo(LocalizationKey.POPUP_UPDATE_BY_3G, UIDialog.DialogType.RETRY) },
            { PopupType.DOWNLOAD_FAIL, new PopupInfo(LocalizationKey.POPUP_DOWNLOAD_FAIL, UIDialog.DialogType.RETRY) },
            { PopupType.NEW_VERSION_AVAILABLE, new PopupInfo(LocalizationKey.POPUP_NEW_VERSION_AVAILABLE, UIDialog.DialogType.OK) },
            { PopupType.ASSETS_REDOWNLOAD, new PopupInfo(LocalizationKey.POPUP_ASSETS_REDOWNLOAD, UIDialog.DialogType.YES_NO) },
            { PopupType.DO_YOU_WANT_TO_QUIT, new PopupInfo(LocalizationKey.POPUP_DO_YOU_WANT_TO_QUIT, UIDialog.DialogType.YES_NO) },
            { PopupType.DO_YOU_WANT_TO_PLAY_COOP, new PopupInfo(LocalizationKey.POPUP_DO_YOU_WANT_TO_PLAY_COOP, UIDialog.DialogType.CHANGE_MODE_OR_SEARCH) },
            { PopupType.DO_YOU_WANT_TO_PLAY_SOLO, new PopupInfo(LocalizationKey.POPUP_DO_YOU_WANT_TO_PLAY_SOLO, UIDialog.DialogType.CHANGE_MODE_OR_SEARCH) },
            { PopupType.DO_YOU_WANT_TO_GO_TO_SHOP, new PopupInfo(LocalizationKey.POPUP_GO_TO_SHOP, UIDialog.DialogType.OK_SHOP) },
            { PopupType.GO_TO_WEBPAGE, new PopupInfo(LocalizationKey.POPUP_GO_TO_WEBPAGE, UIDialog.DialogType.YES_NO) },
            { PopupType.PARTY_CANCELED, new PopupInfo(LocalizationKey.PARTY_CANCELED, UIDialog.DialogType.OK) },
            { PopupType.CANT_CHANGE_LANGUAGE_OFFLINE, new PopupInfo(LocalizationKey.POPUP_CANT_CHANGE_LANGUAGE_OFFLINE, UIDialog.DialogType.OK) },
        };

        /// <summary>
        /// The only instance, built by the static field initializer; the private constructor stops
        /// any other from being made.
        /// </summary>
        public static readonly UIPopup instance = new UIPopup();

        /// <summary>
        /// Last popup type shown through Show. It is read only through CurrentPopupType, which
        /// hides it once the dialog is no longer visible.
        /// </summary>
        private PopupType currentPopupType = PopupType.NONE;
        /// <summary>
        /// Button layout of the last dialog shown through this class, standard or custom; it is
        /// NONE after Hide.
        /// </summary>
        private UIDialog.DialogType currentDialogType = UIDialog.DialogType.NONE;

        private UIPopup()
        {
        }

        /// <summary>
        /// False when no UIDialog exists. It reflects any visible dialog, including one that was
        /// not opened through this class.
        /// </summary>
        public bool IsVisible
        {
            get { return UIDialog.instance != null && UIDialog.instance.IsVisible; }
        }

        public PopupType CurrentPopupType
        {
            // Example: after Show(ROOM_FULL), if the dialog is closed without this class's Hide,
            // currentPopupType stays ROOM_FULL but this returns NONE because IsVisible is false.
            get { return IsVisible ? currentPopupType : PopupType.NONE; }
        }

        /// <summary>
        /// True while a popup that waits for the player's answer is shown; loading popups don't
        /// block.
        /// </summary>
        public static bool IsCurrentPopupBlocking
        {
            get
            {
                // Example: CONNECTING_DB (LOADING) gives false; ROOM_FULL (OK) gives true while
                // the dialog is visible. A ShowCustom popup counts too, because ShowDialog records
                // its dialog type even though its popup type is NONE.
                return instance.IsVisible
                    && instance.currentDialogType != UIDialog.DialogType.NONE
                    && instance.currentDialogType != UIDialog.DialogType.LOADING;
            }
        }

        ///-------------------------------------------------------------------------
        public void Show(PopupType type)
        {
            // Every overload ends in the five-argument Show. This one passes no delegates, no hide
            // handler, no full-screen background and doNotOverlap false.
            Show(type, null, null, false, false);
        }

        public void Show(PopupType type, UIDialog.OnButtonClick[] buttonDelegates)
        {
            Show(type, buttonDelegates, null, false, false);
        }

        /// <summary>
        /// doNotOverlap is handed unchanged to UIDialog.Show.
        /// </summary>
        public void Show(PopupType type, UIDialog.OnButtonClick[] buttonDelegates, bool displayFullScreenBackground, bool doNotOverlap = false)
        {
            Show(type, buttonDelegates, null, displayFullScreenBackground, doNotOverlap);
        }

        public void Show(PopupType type, UIDialog.OnButtonClick[] buttonDelegates, UIDialog.OnDialogHide hideHandler, bool displayFullScreenBackground, bool doNotOverlap = false)
        {
            PopupInfo info;
            // A type missing from the table logs an error and returns, leaving the current popup
            // and dialog records as they were.
            if (!popups.TryGetValue(type, out info))
            {
                Debug.LogError("No popup defined for " + type);
                return;
            }

            // The text is localized at each Show, so it follows the language active at that
            // moment. currentPopupType changes only when ShowDialog confirms the dialog now shows
            // this popup's button layout.
            if (ShowDialog(LanguageManager.GetLocalizedString(info.Text), info.DialogType, buttonDelegates, hideHandler, displayFullScreenBackground, doNotOverlap))
                currentPopupType = type;
        }

        /// <summary>
        /// Shows a popup with the given text and buttons; CurrentPopupType is NONE meanwhile.
        /// </summary>
        public void ShowCustom(UIDialog.DialogType dialogType, UIDialog.OnButtonClick[] buttonDelegates, string text, bool displayFullScreenBackground)
        {
            // Recorded as NONE so CurrentPopupType doesn't keep reporting an earlier standard
            // popup while this custom text is shown.
            if (ShowDialog(text, dialogType, buttonDelegates, null, displayFullScreenBackground, false))
                currentPopupType = PopupType.NONE;
        }

        /// <summary>
        /// Returns true only when the shared dialog exists and, after its Show, is visible with the
        /// requested type. Both callers update their records from this result alone.
        /// </summary>
        private bool ShowDialog(string text, UIDialog.DialogType dialogType, UIDialog.OnButtonClick[] buttonDelegates, UIDialog.OnDialogHide hideHandler, bool displayFullScreenBackground, bool doNotOverlap)
        {
            if (UIDialog.instance == null)
            {
                Debug.LogWarning("No dialog to show the popup: " + text);
                return false;
            }

            UIDialog.instance.Show(text, dialogType, buttonDelegates, hideHandler, displayFullScreenBackground, doNotOverlap);
            // Success is read back from the dialog itself. If it is hidden or shows another type
            // after the call, false is returned and currentDialogType keeps its earlier value.
            if (UIDialog.instance.currentType != dialogType || !UIDialog.instance.IsVisible)
                return false;

            currentDialogType = dialogType;
            return true;
        }

        ///-------------------------------------------------------------------------
        public void Hide()
        {
            // Cleared first, so both read NONE even when no dialog exists or it was already
            // hidden.
            currentPopupType = PopupType.NONE;
            currentDialogType = UIDialog.DialogType.NONE;

            // UIDialog.Hide is called only on a dialog that is visible.
            if (UIDialog.instance != null && UIDialog.instance.IsVisible)
                UIDialog.instance.Hide();
        }

        /// <summary>
        /// Hides the popup, then calls onHidden.
        /// </summary>
        public void Hide(UIDialog.OnDialogHide onHidden)
        {
            Hide();

            // onHidden runs right after Hide returns, whether or not a dialog was visible. It is
            // called here directly, not passed to UIDialog.
            if (onHidden != null)
                onHidden();
        }
    }
}
