/*
 * A compact friend entry in the mini friends menu that the player clicks to add an online friend
 * to a party or remove them from it. Setup stores the name and parent menu and draws the status
 * icons, and a queued flag marks a friend who is already in the party. Status events from the
 * XmppClient singleton redraw the icons when this user's status changes. A click flips
 * _isAddedToParty and asks the parent menu to add or remove the friend, and the active icon shows
 * only when adding succeeded.
 */
using Assets._Manager;
using UnityEngine;

public class MiniFriendActivity : MonoBehaviour
{
	public dfControl ActiveIconControl;

	public dfLabel FriendNameLabel;

	public dfControl InGameIconControl;

	public dfControl ingameIcon;

	public dfControl onlineIcon;

	public dfControl inpartyIcon;

    private string _username;
    public string Username { get { return _username;} }
    private XmppStatus _currentStatus;
    private dfControl _mainPanel;
    public dfControl MainPanel { get { return _mainPanel; } }

    private UIMiniFriendsMenu _parentMenu;

    /// <summary>
    /// Flips on every click made while the friend is online.
    /// </summary>
    private bool _isAddedToParty = false;

    public void Awake()
    {
        _mainPanel = this.GetComponent<dfControl>();
        PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived += OnStatusRecieve;

        _mainPanel.Click += OnItemClick;
    }

    private void OnItemClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        // Clicks are ignored for friends who are in-game or offline.
        if (_currentStatus != XmppStatus.Online)
        {
            Debug.Log("Player is not online you can't invite him!");
            return;
        }

        // Change state
        _isAddedToParty = !_isAddedToParty;

        // When AddFriendToParty returns false, the else branch runs instead. It removes the name
        // and hides the icon while the flag stays true, so the next click flips the flag to false
        // and takes the same removal path.
        if (_isAddedToParty && _parentMenu.AddFriendToParty(_username))
        {
            ActiveIconControl.Show();
        }
        else
        {
            _parentMenu.RemoveFriendFromParty(_username);
            ActiveIconControl.Hide();
        }
    }

    private void OnStatusRecieve(string username, XmppStatus status)
    {
        if (_username == username && status != _currentStatus)
        {
            SetupActivity(status);
        }
    }

    private void SetupActivity(XmppStatus status, bool isQueued = false)
    {
        _currentStatus = status;

        switch (status)
        {
            case XmppStatus.Online:
                onlineIcon.Show();
                inpartyIcon.Hide();
                ingameIcon.Hide();

                if (!isQueued)
                {
                    ActiveIconControl.Hide();
                }
                else
                {
                    // For a queued friend, the in-party icon replaces the online icon only while
                    // the parent menu's tab strip has index 2 selected.
                    if (_parentMenu.TabStrip.SelectedIndex == 2)
                    {
                        onlineIcon.Hide();
                        inpartyIcon.Show();
                        ingameIcon.Hide();
                    }
                   
                    ActiveIconControl.Show();
                }
                
                InGameIconControl.Hide();
                break;

            case XmppStatus.Playing:
                onlineIcon.Hide();
                inpartyIcon.Hide();
                ingameIcon.Show();
                InGameIconControl.Show(); 
                break;
            // Offline leaves ActiveIconControl and InGameIconControl as they were.
            case XmppStatus.Offline:

                onlineIcon.Hide();
                inpartyIcon.Hide();
                ingameIcon.Hide();
                break;
        }
    }

    public void Setup(string name, XmppStatus status, UIMiniFriendsMenu parentMenu, bool isQueued = false)
    {
        ActiveIconControl.Hide();
        FriendNameLabel.Text = name;
        _username = name;
        _parentMenu = parentMenu;
        SetupActivity(status, isQueued);

        // Runs after SetupActivity, so a queued entry shows the in-party icon whatever its status,
        // including Playing.
        DisplayQueue(isQueued);
        
        _mainPanel.Hide();
        _mainPanel.Show();
    }

    private void DisplayQueue(bool isQueued)
    {
        if (isQueued)
        {
            onlineIcon.Hide();
            inpartyIcon.Show();
            ingameIcon.Hide();
        }
    }

    /// <summary>
    /// Redraws from the stored status as if the entry were not queued, which hides the active icon
    /// for an online friend.
    /// </summary>
    public void Unselect()
    {
        DisplayQueue(false);
        SetupActivity(_currentStatus, false);
    }

    private void OnDestroy()
    {
        if (PersistentSingleton<XmppClient>.instance != null)
        {

            PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived -= OnStatusRecieve;
        }
    }
}
