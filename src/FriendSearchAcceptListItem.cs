/*
 * A search-result row that lets the player send a friend request and shows whether the named user
 * is already a friend, already invited or neither. Setup records the name, asks the XmppClient
 * singleton for invitation and friend state, and queues a layout rebuild. The invite button,
 * contact-added events and status changes then update those same fields. Every layout change goes
 * through ShowInvitePanel, which waits for the end of the frame before SetupLayout hides all icons
 * and shows the ones matching the current state.
 */
using Assets._Manager;
using UnityEngine;
using System.Collections;

public class FriendSearchAcceptListItem : MonoBehaviour
{
    public enum SubPanelType
    {
        AcceptReject,
        Invite
    }

	#region Controls
	
	public dfTextureSprite AvatarIcon;
	[System.Obsolete("Only for label puprose. Use Username for proper string.")]
	public dfLabel PlayerName;
	public dfLabel PlayerStatusLabel;
    public dfControl OnlineStatusControl;
    public dfControl InGameStatusControl;
    public dfControl OfflineStatusControl;

    public dfButton InviteButton;

    public dfControl AddFriendIcon;
    public dfControl PendingInvitationIcon;
    public dfControl IsYourFriendIcon;

	public dfLabel Level;

	#endregion Controls

    private string _username = string.Empty;
    public string Username { get { return _username; } }

    dfScrollPanel _parentPanel;

    /// <summary>
    /// Set when the player sends an invite from this row, or when Setup finds one already pending.
    /// Once it is true, further clicks on the invite button are ignored.
    /// </summary>
    private bool _userIsInvited = false;

    private dfControl _mainControl;
    public dfControl MainControl { get { return _mainControl; } }

    //This contact is only set if we are friends with the logged in player.
    private XmppContact _friendContact;

    public void Awake()
    {
        _mainControl = GetComponent<dfControl>();
       
        InviteButton.Click += OnInviteButtonClick;
        HideStatusIcons();
        // The row starts with no icons and a disabled invite button until the first delayed layout
        // runs.
        HideButtonIcons();
    }

    private void OnLastActivityChange(string username, XmppStatus status)
    {
        // Status updates are shown only once the user is a friend. For anyone else the row keeps
        // its invite state.
        if (username == Username && _friendContact != null)
        {
            SetupStatus(status);
        }
    }

    private void OnContactAdded(XmppContact contact)
    {
        // The names are compared exactly, so a contact whose name differs only in letter case does
        // not update this row.
        if (contact.Name == Username)
        {
            _friendContact = contact;
            ShowInvitePanel();
        }
    }

    public void Start()
	{
        PersistentSingleton<XmppClient>.instance.OnAddContact += OnContactAdded;
        PersistentSingleton<XmppClient>.instance.OnLastActivityChange += OnLastActivityChange;
	}

    public void OnDestroy()
    {
        if (PersistentSingleton<XmppClient>.instance != null)
        {
            PersistentSingleton<XmppClient>.instance.OnAddContact -= OnContactAdded;
            PersistentSingleton<XmppClient>.instance.OnLastActivityChange -= OnLastActivityChange;

        }
    }

    public void OnInviteButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Stops a second invite being sent for the same row.
        if (_userIsInvited)
            return;

        PersistentSingleton<XmppClient>.instance.Invite(_username);

        _userIsInvited = true;

        ShowInvitePanel();
    }

    public void Setup(Texture2D icon, string contactName, int contactLevel, dfScrollPanel parentPanel)
    {
        PlayerName.Text = contactName;
        _username = contactName;
        _parentPanel = parentPanel;

        // The invitation lookup is given the lowercased name, while the friend lookup is given the
        // name unchanged.
        _userIsInvited = PersistentSingleton<XmppClient>.instance.IsUserInvitedToFriends(_username.ToLower());
        _friendContact = PersistentSingleton<XmppClient>.instance.GetFriendFromList(_username);

        Level.Text = contactLevel.ToString();

        ShowInvitePanel();
    }

    private void SetupLayout()
    {
        HideButtonIcons();

        // Branch order decides the layout. A pending invite shows only while the user is not yet a
        // friend, a friend gets the friend icon and live status, and anyone else gets an enabled
        // invite button.
        if (_userIsInvited && _friendContact == null)//Poziv je poslao
        {
            OnlineStatusControl.Hide();
            PendingInvitationIcon.Show();
        }
        else if (_friendContact != null)
        {
            OnlineStatusControl.Show();
            IsYourFriendIcon.Show();
            SetupStatus(_friendContact.Status);
        }
        else
        {
            // This is the only branch that re-enables the invite button after HideButtonIcons
            // disabled it.
            InviteButton.Enable();
            AddFriendIcon.Show();
        }
    }

    private void SetupStatus(XmppStatus contactStatus)
    {
        HideStatusIcons();
        // A status other than these three leaves the label and all status icons hidden.
        switch (contactStatus)
        {
            case XmppStatus.Online:
                PlayerStatusLabel.Show();
                PlayerStatusLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.ONLINE);
                OnlineStatusControl.Show();
                break;

            case XmppStatus.Playing:
                PlayerStatusLabel.Show();
                PlayerStatusLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.INGAME);
                
                InGameStatusControl.Show();
                break;
            case XmppStatus.Offline:
                PlayerStatusLabel.Show();
                PlayerStatusLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.OFFLINE);
                OfflineStatusControl.Show();
                break;
        }
    }

    private void HideStatusIcons()
    {
        PlayerStatusLabel.Hide();
        OnlineStatusControl.Hide();
        InGameStatusControl.Hide();
        OfflineStatusControl.Hide();
    }

    private void HideButtonIcons()
    {
        AddFriendIcon.Hide();
        PendingInvitationIcon.Hide();
        IsYourFriendIcon.Hide();

        InviteButton.Disable();
    }

    public void ShowInvitePanel()
    {
        // Each call starts its own coroutine. Several calls in one frame therefore each rebuild
        // the layout after the frame ends, and every rebuild reads the current fields.
        StartCoroutine(DelayedShoInvitePanel());
    }

    private IEnumerator DelayedShoInvitePanel()
    {
        yield return new WaitForEndOfFrame();
        SetupLayout();
    }
}
