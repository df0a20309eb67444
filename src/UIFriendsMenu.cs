/*
 * A friends menu with three pages (contacts, friend search and incoming invitations), each a
 * scroll panel of row prefabs tracked in a matching list. Start builds rows from the contacts and
 * invitations the XmppClient singleton already holds, then subscribes to its events so later
 * additions, removals and reconnects keep the panels in step. OnDestroy removes those handlers.
 * Once all contacts have downloaded, a coroutine waits for the service to recover and then
 * requests profiles to fill in levels. A search sends a username prefix to the profile service and
 * rebuilds the search page from the result.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;
using _GUI._Daikon.Core;
using _GUI._Daikon.Popup;
using UnityEngine;
using System.Collections;

public class UIFriendsMenu : UIMenu
{
    private bool _isSearching = false;
    /// <summary>
    /// Caps the half-second polls in GetUserLevels. The loop gives up after 16 waits, which is
    /// about 8 seconds.
    /// </summary>
    private int _maxServiceCheckCount = 15;
    
    #region UI Action events

    public dfCheckbox SearchFriendCategoryButton;
    public dfCheckbox PendingInvitesCategoryButton;
    public dfCheckbox ContactsCategoryButton;
    public dfButton SearchForFriend;
    public dfTextbox SearchUsernameLabel;
    
    #endregion UI Action events

    #region UI List prefabs

    public FriendsActivity FriendsActivityListPrefab;
    public FriendSearchAcceptListItem FriendSearchAcceptListPrefab;
    public BecomeFriendInvitationListItem BecomeFriendInvitationListItemPrefab;

    #endregion UI List prefabs

    #region UI list scroll panels

    public dfScrollPanel PendingInvitationsScrollPanel;
    public dfScrollPanel ContactsScrollPanel;
    public dfScrollPanel InviteFriendScrollPanel;

    #endregion UI list scroll panels

    #region UI Loaders

    public dfSprite rotationThing;

    #endregion UI Loaders

    #region List

    /// <summary>
    /// These lists mirror the rows in each scroll panel and are searched by username for duplicate
    /// checks and removal.
    /// </summary>
    private List<BecomeFriendInvitationListItem> _pendingInvitations;
    private List<FriendsActivity> _contactFriends;
    private List<FriendSearchAcceptListItem> _searchFriends;

    #endregion List

    #region panelpages

    public dfControl ContactsPanel;
    public dfControl AddFriendPanel;
    public dfControl PendingInvitationsPanel;
    public dfControl panelBackground;

    #endregion panelpages
    

    /// <summary>
    /// Every search requests this page with 40 items, and nothing in this class changes either
    /// value.
    /// </summary>
    private int _currentSearchPage = 1;
    private static int _itemsOnPage = 40;

    protected override void Awake()
    {
        base.Awake();

        _pendingInvitations = new List<BecomeFriendInvitationListItem>();
        _contactFriends = new List<FriendsActivity>();
        _searchFriends = new List<FriendSearchAcceptListItem>();

        //Events
        SearchFriendCategoryButton.Click += OnSearchAddFriendCategoryClick;
        PendingInvitesCategoryButton.Click += OnPendingInvitesCategoryClick;
        ContactsCategoryButton.Click += OnContactsCategoryClick;

        SearchForFriend.Click += OnSearchFriendClick;
    }

    protected override void Start()
    {
        base.Start();

        // Contacts already held are added before subscribing. AddedContact skips names it has
        // already listed, so a contact reported both ways still gets only one row.
        TryCreateContacts();
        InitializeXmppEvents();

        rotationThing.Hide();

        Hide();
    }

    private void TryCreateContacts()
    {
        foreach (KeyValuePair<string, XmppContact> contact in PersistentSingleton<XmppClient>.instance.Contacts)
        {
            AddedContact(contact.Value);
        }
    }

    private void InitializeXmppEvents()
    {

        PersistentSingleton<XmppClient>.instance.OnAllContactsDownloaded += OnAllContactsDownloaded;

        PersistentSingleton<XmppClient>.instance.OnReconnect += OnReconnect;
        PersistentSingleton<XmppClient>.instance.OnAddContact += AddedContact;
        PersistentSingleton<XmppClient>.instance.OnXmppBecomeFriendInvitationReceived += OnBecomeFriendInvitationRecieved;
        PersistentSingleton<XmppClient>.instance.OnXmppBecomeFriendInvitationRemove += OnXmppBecomeFriendInvitationRemove;

        PersistentSingleton<XmppClient>.instance.OnRemoveContact += RemovedContact;

        // Invitations that arrived before subscribing are replayed through the same handler.
        foreach (var invitation in PersistentSingleton<XmppClient>.instance.Invitations)
        {
            OnBecomeFriendInvitationRecieved(invitation.Value);
        }
    }

    private void OnAllContactsDownloaded()
    {
        StartCoroutine(GetUserLevels());
    }

    private IEnumerator GetUserLevels()
    {

        int retryCOunt = 0;

        // Polls every half second while the service reports a crash. Trace: retry count 1 through
        // 16; at 16 it exceeds 15 and the coroutine ends without requesting any levels.
        while (ServiceManager.ServiceCrash)
        {
            yield return new WaitForSeconds(0.5f); //prvi put je pao mrtav service, zato ovaj wait
            retryCOunt++;

            if (retryCOunt > _maxServiceCheckCount)
                yield break;

        }

        // Requests profiles for every contact name the client holds when the request runs, and
        // hands the results to OnUserProfilesReceived.
        PersistentSingleton<ServiceManager>.instance.Optimal(() =>
                                                             PersistentSingleton<ServiceManager>.instance.
                                                                 UserProfileService.GetUserProfiles(
                                                                     PersistentSingleton<XmppClient>.instance.Contacts.
                                                                         Keys.ToArray()),
                                                             OnUserProfilesReceived);
    }

    private void OnReconnect()
    {
        ClearMenuData();
    }

    /// <summary>
    /// Empties both the tracking lists and the panels, so after a reconnect rows come back only as
    /// contact and invitation events arrive again.
    /// </summary>
    private void ClearMenuData()
    {
        _pendingInvitations.Clear();
        _contactFriends.Clear();
        _searchFriends.Clear();

        PendingInvitationsScrollPanel.Clear();
        ContactsScrollPanel.Clear();
        InviteFriendScrollPanel.Clear();
    }

    private void RemovedContact(XmppContact contact)
    {
        // Contact rows are searched first, and search rows only if no contact row matches, so at
        // most one row is removed per event.
        var contactFriend =
            _contactFriends.FirstOrDefault(con => con.Username == contact.Name);

        if (contactFriend != null)
        {
            ContactsScrollPanel.RemoveControl(contactFriend.MainControl, true);
            _contactFriends.Remove(contactFriend);
            return;
        }

        var searchFriend = _searchFriends.FirstOrDefault(search => search.Username == contact.Name);

        if (searchFriend != null)
        {
            InviteFriendScrollPanel.RemoveControl(searchFriend.MainControl, true);
            _searchFriends.Remove(searchFriend);
        }
    }

    private void AddedContact(XmppContact contactData)
    {
        // Names already listed are ignored, so replays or repeat events for an existing contact
        // add no second row.
        if (_contactFriends.FirstOrDefault(con => con.Username == contactData.Name) != null)
            return;

        dfControl item = ContactsScrollPanel.AddPrefab(FriendsActivityListPrefab.gameObject);
        FriendsActivity acc = item.GetComponent<FriendsActivity>();

        // No icon is passed, so the prefab's own avatar texture stays in place.
        acc.Setup(contactData.Status, contactData.Name, null, ContactsScrollPanel);
        _contactFriends.Add(acc);
    }

    private void OnBecomeFriendInvitationRecieved(XmppContact contact)
    {
        // Skips invitations from a name that already has a row.
        if (_pendingInvitations.FirstOrDefault(invitation => invitation.Username == contact.Name) != null)
            return;

        dfControl item = PendingInvitationsScrollPanel.AddPrefab(BecomeFriendInvitationListItemPrefab.gameObject);
        BecomeFriendInvitationListItem acc = item.GetComponent<BecomeFriendInvitationListItem>();

        acc.Setup(contact);
        _pendingInvitations.Add(acc);
    }
    private void OnXmppBecomeFriendInvitationRemove(XmppContact contact)
    {
        RemovePendingInvite(contact);
    }

    private void RemovePendingInvite(XmppContact contact)
    {
        var invitedItem =
            _pendingInvitations.FirstOrDefault(item => item.Username == contact.Name);

        if (invitedItem != null)
        {
            dfControl item = invitedItem.GetComponent<dfControl>();
            PendingInvitationsScrollPanel.RemoveControl(item, true);
            // Re-runs the panel layout after the row has been removed.
            PendingInvitationsScrollPanel.PerformLayout();

            _pendingInvitations.Remove(invitedItem);
        }
    }

    public void OnDestroy()
    {

        //Events
        SearchFriendCategoryButton.Click -= OnSearchAddFriendCategoryClick;
        PendingInvitesCategoryButton.Click -= OnPendingInvitesCategoryClick;
        ContactsCategoryButton.Click -= OnContactsCategoryClick;

        SearchForFriend.Click -= OnSearchFriendClick;

        if (PersistentSingleton<XmppClient>.instance != null)
        {
            PersistentSingleton<XmppClient>.instance.OnAllContactsDownloaded -= OnAllContactsDownloaded;

            PersistentSingleton<XmppClient>.instance.OnReconnect -= OnReconnect;
            PersistentSingleton<XmppClient>.instance.OnXmppBecomeFriendInvitationReceived -= OnBecomeFriendInvitationRecieved;
            PersistentSingleton<XmppClient>.instance.OnXmppBecomeFriendInvitationRemove -= OnXmppBecomeFriendInvitationRemove;

            PersistentSingleton<XmppClient>.instance.OnAddContact -= AddedContact;
            PersistentSingleton<XmppClient>.instance.OnRemoveContact -= RemovedContact;

        }

    }

    #region UI Events
    private void OnContactsCategoryClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        ContactsPanel.Show();
        AddFriendPanel.Hide();
        PendingInvitationsPanel.Hide();
    }

    private void OnSearchFriendClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        // Only one search runs at a time, and clicks made while a request is pending are dropped.
        if (_isSearching)
            return;

        string username = SearchUsernameLabel.Text;

        // Shorter input sends no request: "ab" does nothing, while "abc" searches.
        if (!username.IsEmptyOrNull() && username.Length >= 3)
        {
            rotationThing.Show();
            _isSearching = true;
            PersistentSingleton<ServiceManager>.instance.Optimal(
                () => PersistentSingleton<ServiceManager>.instance.UserProfileService.FindUserProfilesByUsernamePrefix(username, _itemsOnPage, _currentSearchPage),
                OnUserExistsRecieved);
        }
    }

    private void OnUserExistsRecieved(object obj, AsyncTask task)
    {
        // Old results are cleared before obj is checked, so a null result leaves an empty page
        // with the loader hidden.
        InviteFriendScrollPanel.Clear();
        _isSearching = false;
        rotationThing.Hide();

        if (obj == null)
            return;

        var data = (PagginatedUserProfilesDTO)obj;
        foreach (UserProfileDTO user in data.UserProfileDtos)
        {
            // The logged-in player's own name is left out of the results.
            if(user.Username == PlayerAccount.PlayerName)
                continue;
            
            dfControl item = InviteFriendScrollPanel.AddPrefab(FriendSearchAcceptListPrefab.gameObject);
            FriendSearchAcceptListItem acc = item.GetComponent<FriendSearchAcceptListItem>();

            if (acc != null)
            {
                acc.Setup(null, user.Username, user.AccountLevel, PendingInvitationsScrollPanel);
                _searchFriends.Add(acc);
            }
        }
    }

    private void OnUserProfilesReceived(object obj, AsyncTask task)
    {
        if (obj == null)
            return;

        var profiles = (List<UserProfileDTO>)obj;

        foreach (UserProfileDTO profile in profiles)
        {
            // Rows are matched by label text, a contact's whatever its case (the roster's names come
            // from the server). A profile with no matching contact or invitation row is skipped.
            FriendsActivity friend = _contactFriends.FirstOrDefault(c => string.Equals(c.NameLabel.Text, profile.Username, System.StringComparison.OrdinalIgnoreCase));
            if (friend != null)
            {
                friend.Level.Text = profile.AccountLevel.ToString();
            }

            // Invitation rows are matched by exact, case-sensitive comparison, unlike contact
            // rows.
            BecomeFriendInvitationListItem pending = _pendingInvitations.FirstOrDefault(p => p.UsernameLabel.Text == profile.Username);

            if (pending != null)
            {
                // Profiles are matched against both lists, so a name that has a contact row and an
                // invitation row updates both.
                pending.Level.Text = profile.AccountLevel.ToString();
            }
        }
    }

    public void OnSearchAddFriendCategoryClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ContactsPanel.Hide();
        AddFriendPanel.Show();
        PendingInvitationsPanel.Hide();
    }

    public void OnPendingInvitesCategoryClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ContactsPanel.Hide();
        AddFriendPanel.Hide();
        PendingInvitationsPanel.Show();
    }
    #endregion UI Events

    public override void Show() 
    {
        base.Show();

        // panelBackground is optional, so Show and Hide skip it when it is unset.
        if(panelBackground != null)
            panelBackground.Show();
    }

    public override void Hide() 
    {
        base.Hide();
        if(panelBackground != null)
            panelBackground.Hide();

    }

}
