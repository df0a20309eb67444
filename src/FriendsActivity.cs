/*
 * A contact-list row that shows a friend's name and presence and lets the player remove that
 * friend. Setup fills the row, and SetUserStatus toggles the online and in-game icons. Status
 * events from the XmppClient singleton, subscribed in Awake and removed in OnDestroy, refresh the
 * row when the named user's status changes. Removing a friend first asks for confirmation in a
 * yes/no dialog.
 */
using Assets._Manager;
using _GUI._Daikon.Popup;
using UnityEngine;

public class FriendsActivity : MonoBehaviour
{
    public dfTextureSprite AvatarIcon;
    public dfLabel NameLabel;
    public dfControl ActiveStatusControl;
    public dfLabel StatusLabel;
    public dfButton RemoveFriendButton;

    public dfControl OnlineIcon;
    public dfControl InGameIcon;

    public dfLabel Level;
    
    private XmppStatus _userStatus;
    public XmppStatus UserStatus { get { return _userStatus; } }

    private string _username = string.Empty;
    public string Username { get { return _username; } }
    
    private dfScrollPanel _parentScrollPanel;
    
    private dfControl _mainControl;
    public dfControl MainControl { get { return _mainControl; } }

    public void Awake()
    {
        _mainControl = GetComponent<dfControl>();
        RemoveFriendButton.Click += OnRemoveFriendClicked;
        PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived += OnStatusRecieve;
    }

    private void OnRemoveFriendClicked(dfControl control, dfMouseEventArgs mouseevent)
    {
        // Rows that were never set up have no parent panel, so for them the button does nothing.
        if (_parentScrollPanel == null || _mainControl == null)
            return;
        
        // The first callback deletes the friend by name and the second callback does nothing.
        UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_DO_YOU_WANT_TO_REMOVE_FRIEND) + " " + _username + "?", UIDialog.DialogType.YES_NO, new[]
		{
            new UIDialog.OnButtonClick(() =>
            {
                PersistentSingleton<XmppClient>.instance.DeleteFriend(_username);
            }),
            new UIDialog.OnButtonClick(() => { })
		}, true);
    }

    private void OnStatusRecieve(string username, XmppStatus status)
    {
        // Events for other users, and repeats of the status already shown, are ignored.
        if (_username == username && status != _userStatus)
        {
            SetUserStatus(status);
        }
    }
    

    public void Setup(XmppStatus userStatus, string userName, Texture2D icon, dfScrollPanel parentScrollPanel)
    {
        if(icon != null)
            AvatarIcon.Texture = icon;

        _parentScrollPanel = parentScrollPanel;
        SetUserStatus(userStatus);

        NameLabel.Text = userName;
        _username = userName;

        // Level starts blank, and UIFriendsMenu fills it in once the profiles arrive.
        Level.Text = string.Empty;
    }

    public void SetUserStatus(XmppStatus userStatus)
    {
        _userStatus = userStatus;

        // Each of these three cases sets both icons. Any other status leaves the icons unchanged
        // but still updates the label.
        switch (userStatus)
        {
            case XmppStatus.Offline:
                OnlineIcon.Hide();
                InGameIcon.Hide();
                break;

            case XmppStatus.Playing:
                InGameIcon.Show();
                OnlineIcon.Hide();
                break;
            case XmppStatus.Online:
                InGameIcon.Hide();
                OnlineIcon.Show();
                break;
        }

        // The label shows the enum name, for example "Playing", not a localized string.
        StatusLabel.Text = userStatus.ToString();
    }

    private void OnDestroy()
    {
        if (PersistentSingleton<XmppClient>.instance != null)
        {

            PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived -= OnStatusRecieve;
        }
    }
}
