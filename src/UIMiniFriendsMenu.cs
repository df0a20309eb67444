/*
 * Keeps a small friends panel in step with the XMPP client. Friends are split into online, in-game
 * and queued scroll panels. Start builds entries from the contacts already known, then subscribes
 * to contact, status, invitation and reconnect events; OnDestroy removes those subscriptions.
 * _miniFriendsActivities holds the online and in-game entries, and its count drives the friends
 * counter. _friendsToInvite holds up to two queued party entries, and these decide whether the
 * start button shows. Whenever a panel changes, SetupTabLabelDisplay refreshes the "no friends"
 * message for the current tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Manager;
using Assets.maps;
using UnityEngine;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Play;
using _GUI._Daikon.Popup;

public class UIMiniFriendsMenu : MonoBehaviour
{
	public dfControl MiniFriendsMenuContainer;
	public dfScrollPanel OnlineFriendsScrollPanel;
	public dfScrollPanel InGameFriendsScrollPanel;
	public dfScrollPanel QueuedFriedsScrollPanel;
	public dfButton ShowMiniFriendsButton;
	public MiniFriendActivity MiniFriendStatusPrefab;
	public dfControl CloseWindowControl;
	public dfButton ShowFriendsMenuButton;
	public dfControl FriendsIcon;
	public dfLabel FriendsCount;
	public dfControl InvitationIcon;
	public dfLabel NoFriendsAvilable;
	public dfTabstrip TabStrip;
	public dfButton StartGameButton;
	/// <summary>
	/// Queued party entries shown in QueuedFriedsScrollPanel. AddFriendToParty keeps this list at
	/// two entries or fewer.
	/// </summary>
	private List<MiniFriendActivity> _friendsToInvite;
	/// <summary>
	/// Entries shown in the online or in-game panels, matched by Username. Every lookup takes the
	/// first match by name.
	/// </summary>
	private List<MiniFriendActivity> _miniFriendsActivities;
	private bool _initedMatchMaking;
	private int _numberOfFriends;
	private int _currentTab;
	private MatchmakingMode currentMode;

	public void SetCOOPMode(dfControl control, dfMouseEventArgs mouseEvent)
	{
		currentMode = MatchmakingMode.COOP;
	}

	public void SetPVPMode(dfControl control, dfMouseEventArgs mouseEvent)
	{
		currentMode = MatchmakingMode.PVP;
	}
		
	/// <summary>
	/// The setter keeps the label in step with the value. The label shows only for counts above
	/// zero, so zero hides it.
	/// </summary>
	private int NumberOfFriends
	{
		get { return _numberOfFriends; }
		set
		{
			_numberOfFriends = value;
			FriendsCount.Text = _numberOfFriends.ToString();
			if (_numberOfFriends > 0)
			{
				FriendsCount.Show();
			}
			else
			{
				FriendsCount.Hide();
			}
		}
	}

	public void Awake()
	{
		_friendsToInvite = new List<MiniFriendActivity>();
		_miniFriendsActivities = new List<MiniFriendActivity>();
		ShowMiniFriendsButton.Click += OnShowMiniFriendsClicked;
		CloseWindowControl.Click += OnCloseWindowClicked;
		ShowFriendsMenuButton.Click += OnShowFriendsMenuClicked;
		TabStrip.SelectedIndexChanged += OnTabIndexChange;
		StartGameButton.Click += OnStartGameClick;
	}

	/// <summary>
	/// Does nothing unless the XMPP client reports friends in the local party. When invites are not
	/// allowed yet, it shows a wait dialog. Otherwise it starts a game on every matchmaking map in
	/// the mode last set by SetCOOPMode or SetPVPMode.
	/// </summary>
	private void OnStartGameClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if(XmppClient.instance.HasFriendsInPartyLocal)
		{
            if (PersistentSingleton<XmppClient>.instance.matchmakingWithFriends.CanInviteOrBeInvited == false)
		{
			_GUI._Daikon.Popup.UIDialog.instance.Show(LanguageManager.GetLocalizedString(LocalizationKey.MUST_WAIT_BEFORE_NEW_GAME), _GUI._Daikon.Popup.UIDialog.DialogType.OK, true);
			return;
		}
		XmppClient.instance.InitializeGameWithFriends(MapManager.instance.GetAllMatchMakingMaps(), currentMode);
		} 
	}

	public void Start()
	{
		HideStartGameButton();
		FriendsCount.Hide();
		SetupTabLabelDisplay(_currentTab);
		// Runs before the OnAddContact subscription below, so contacts the client already knows
		// get entries here rather than through the event.
		TryCreateContacts();
		DisplayInvitationIcon();

		// Matchmaking may not exist yet. In that case the handlers are attached when the client
		// raises OnMatchMakinInitialized.
		if (PersistentSingleton<XmppClient>.instance.matchmakingWithFriends != null)
		{
			InitializeMatchMakingEvents();
		}
		else
		{
			PersistentSingleton<XmppClient>.instance.OnMatchMakinInitialized += InitializeMatchMakingEvents;
		}

		PersistentSingleton<XmppClient>.instance.OnReconnect += OnReconnect;
		PersistentSingleton<XmppClient>.instance.OnXmppBecomeFriendInvitationReceived += OnInvitationRecieved;
		PersistentSingleton<XmppClient>.instance.OnXmppBecomeFriendInvitationRemove += OnFriendInvitationRemove;
		PersistentSingleton<XmppClient>.instance.OnAddContact += OnAddContact;
		PersistentSingleton<XmppClient>.instance.OnRemoveContact += OnRemoveContact;
		PersistentSingleton<XmppClient>.instance.OnXmppStatusReceived += UserXmppStatusReceived;
		UIPlayMenu.instance.onMatchmakingEnter += DisableStartGame;
		UIPlayMenu.instance.onMatchmakingExit += EnableStartGame;
	}

	private void EnableStartGame()
	{
		StartGameButton.Enable();
	}

	private void DisableStartGame()
	{
		StartGameButton.Disable();
	}

	private void OnReconnect()
	{
		ClearMenuData();
	}

	private void ClearMenuData()
	{
		OnlineFriendsScrollPanel.Clear();
		InGameFriendsScrollPanel.Clear();
		QueuedFriedsScrollPanel.Clear();
		_friendsToInvite.Clear();
		_miniFriendsActivities.Clear();
	}

	private void HideStartGameButton()
	{
		StartGameButton.Hide();
	}

	private void OnTabIndexChange(dfControl control, int value)
	{
		SetupTabLabelDisplay(value);
	}

	/// <summary>
	/// Tab 0 is online, 1 is in-game and 2 is queued. Any other index is stored, but the message is
	/// left as it was.
	/// </summary>
	private void SetupTabLabelDisplay(int value)
	{
		_currentTab = value;
		switch (value)
		{
			case 0:
				if (OnlineFriendsScrollPanel.Controls.Count > 0)
				{
					NoFriendsAvilable.Hide();
				}
				else
				{
					NoFriendsAvilable.Show();
					NoFriendsAvilable.Text = LanguageManager.GetLocalizedString(LocalizationKey.NO_FRIENDS_ONLINE);
				}
				break;
			case 1:
				if (InGameFriendsScrollPanel.Controls.Count > 0)
				{
					NoFriendsAvilable.Hide();
				}
				else
				{
					NoFriendsAvilable.Show();
					NoFriendsAvilable.Text = LanguageManager.GetLocalizedString(LocalizationKey.NO_FRIENDS_IN_GAME);
				}
				break;
			case 2:
				if (QueuedFriedsScrollPanel.Controls.Count > 0)
				{
					NoFriendsAvilable.Hide();
				}
				else
				{
					NoFriendsAvilable.Show();
					NoFriendsAvilable.Text = LanguageManager.GetLocalizedString(LocalizationKey.NO_FRIENDS_IN_PARTY);
				}
				break;
		}
	}

	private void OnFriendInvitationRemove(XmppContact obj)
	{
		DisplayInvitationIcon();
	}

	private void OnInvitationRecieved(XmppContact obj)
	{
		DisplayInvitationIcon();
	}

	private void DisplayInvitationIcon()
	{
		if (XmppClient.instance.Invitations.Count > 0)
		{
			InvitationIcon.Show();
		}
		else
		{
			InvitationIcon.Hide();
		}
	}

	private void TryCreateContacts()
	{
		foreach (KeyValuePair<string, XmppContact> contact in XmppClient.instance.Contacts)
		{
			OnAddContact(contact.Value);
		}
	}

	/// <summary>
	/// Can run both directly from Start and from the initialization event, so the flag keeps
	/// onLobbyCancel from being subscribed twice.
	/// </summary>
	private void InitializeMatchMakingEvents()
	{
		if (_initedMatchMaking)
		{
			return;
		}
		_initedMatchMaking = true;
		XmppClient.instance.matchmakingWithFriends.onLobbyCancel += OnRoomLobbyCancel;
	}

	/// <summary>
	/// A status for an unknown user goes to CreateContact. For a known user, the entry moves
	/// between the online and in-game panels, or is dropped for any other status.
	/// </summary>
	private void UserXmppStatusReceived(string username, XmppStatus status)
	{
		MiniFriendActivity existingFriend = _miniFriendsActivities.FirstOrDefault(fr => fr.Username == username);
		
		// This early return skips the tab refresh and the start-button check below. CreateContact
		// refreshes the tab label itself.
		if (existingFriend == null)
		{
			CreateContact(username, status);
			return;
		}
		else
		{
			// The entry is removed from the other panel, added to this one, and set up again with
			// the new status. Layout is redone at the end of the frame.
			if (status == XmppStatus.Online)
			{
				InGameFriendsScrollPanel.RemoveControl(existingFriend.MainPanel, false);
				OnlineFriendsScrollPanel.AddControl(existingFriend.MainPanel);
				existingFriend.Setup(username, status, this, false);
				StartDelayedScrollPanelUpdate(OnlineFriendsScrollPanel);
			}
			else if (status == XmppStatus.Playing)
			{
				OnlineFriendsScrollPanel.RemoveControl(existingFriend.MainPanel, false);
				InGameFriendsScrollPanel.AddControl(existingFriend.MainPanel);
				existingFriend.Setup(username, status, this, false);
				StartDelayedScrollPanelUpdate(InGameFriendsScrollPanel);
			}
			else
			{
				// For a status that is neither Online nor Playing, the entry is taken out of both
				// panels and out of the tracked list, and the counter is updated.
				OnlineFriendsScrollPanel.RemoveControl(existingFriend.MainPanel);
				InGameFriendsScrollPanel.RemoveControl(existingFriend.MainPanel);
				_miniFriendsActivities.RemoveAll(item => item.Username == username);
				NumberOfFriends = _miniFriendsActivities.Count;
			}
		}
		SetupTabLabelDisplay(_currentTab);
		// The start button stays hidden while nobody is in game or queued.
		if (InGameFriendsScrollPanel.Controls.Count <= 0 && _friendsToInvite.Count <= 0)
		{
			HideStartGameButton();
		}
	}

	/// <summary>
	/// When a lobby is cancelled, the queued list and the queued panel are emptied, and every
	/// online entry is unselected.
	/// </summary>
	private void OnRoomLobbyCancel(string byPlayer)
	{
		_friendsToInvite.Clear();
		UnselectAllChildren();
	}

	private void UnselectAllChildren()
	{
		for (int i = 0; i < OnlineFriendsScrollPanel.Controls.Count; i++)
		{
			MiniFriendActivity miniFriendActivity = OnlineFriendsScrollPanel.Controls[i].GetComponent<MiniFriendActivity>();
			miniFriendActivity.Unselect();
		}
		QueuedFriedsScrollPanel.Clear();
	}

	private void OnShowFriendsMenuClicked(dfControl control, dfMouseEventArgs mouseevent)
	{
		MiniFriendsMenuContainer.Hide();
		UIMenuManager.GoToMenu(UIMenuType.Friends);
	}

	private void OnShowMiniFriendsClicked(dfControl control, dfMouseEventArgs mouseevent)
	{
		MiniFriendsMenuContainer.Show();
		MiniFriendsMenuContainer.PerformLayout();
	}

	private void OnCloseWindowClicked(dfControl control, dfMouseEventArgs mouseevent)
	{
		MiniFriendsMenuContainer.Hide();
	}

	private void OnAddContact(XmppContact contact)
	{
		MiniFriendActivity existingFriend = _miniFriendsActivities.FirstOrDefault(fr => fr.Username == contact.Name);
		if (existingFriend == null)
		{
			CreateContact(contact.Name, contact.Status);
		}
	}

	/// <summary>
	/// Only Online and Playing statuses get an entry. For example, an Away status adds nothing and
	/// returns null, but the tab message is still refreshed first.
	/// </summary>
	private MiniFriendActivity CreateContact(string username, XmppStatus status)
	{
		dfControl control = null;
		if (status == XmppStatus.Online)
		{
			control = OnlineFriendsScrollPanel.AddPrefab(MiniFriendStatusPrefab.gameObject);
			StartDelayedScrollPanelUpdate(OnlineFriendsScrollPanel);
		}
		else if (status == XmppStatus.Playing)
		{
			control = InGameFriendsScrollPanel.AddPrefab(MiniFriendStatusPrefab.gameObject);
			StartDelayedScrollPanelUpdate(InGameFriendsScrollPanel);
		}

		SetupTabLabelDisplay(_currentTab);

		if (control == null)
		{
			return null;
		}
		MiniFriendActivity minifriendActivity = control.GetComponent<MiniFriendActivity>();
		_miniFriendsActivities.Add(minifriendActivity);
		NumberOfFriends = _miniFriendsActivities.Count;
		// Setup marks the entry as not queued. The same prefab serves for queued entries, with
		// true passed instead.
		if (minifriendActivity != null)
		{
			minifriendActivity.Setup(username, status, this, false);
			minifriendActivity.MainPanel.Hide();
			minifriendActivity.MainPanel.Show();
		}
		return minifriendActivity;
	}

	private void OnRemoveContact(XmppContact contact)
	{
		MiniFriendActivity existingFriend = _miniFriendsActivities.FirstOrDefault(fri => fri.Username == contact.Name);
		
		if (existingFriend == null)
		{
			return;
		}
		if (contact.Status == XmppStatus.Online)
		{
			OnlineFriendsScrollPanel.RemoveControl(existingFriend.MainPanel);
		}
		else if (contact.Status == XmppStatus.Playing)
		{
			InGameFriendsScrollPanel.RemoveControl(existingFriend.MainPanel);
		}
		
		_miniFriendsActivities.Remove(existingFriend);
		NumberOfFriends = _miniFriendsActivities.Count;
		SetupTabLabelDisplay(_currentTab);
	}

	/// <summary>
	/// Used for both the online and the in-game panel, whatever the parameter's name.
	/// </summary>
	private void StartDelayedScrollPanelUpdate(dfScrollPanel onlineFriendsScrollPanel)
	{
		StartCoroutine(DelayedScrollPanelUpdate(onlineFriendsScrollPanel));
	}

	/// <summary>
	/// Waits for the end of the frame so the controls added this frame exist before the panel lays
	/// them out again.
	/// </summary>
	private IEnumerator DelayedScrollPanelUpdate(dfScrollPanel onlineFriendsScrollPanel)
	{
		yield return new WaitForEndOfFrame();
		onlineFriendsScrollPanel.PerformLayout();
	}

	/// <summary>
	/// Returns false only when two friends are already queued. For example, with A and B queued,
	/// adding C returns false, and so does adding A again, because the count is checked first.
	/// </summary>
	public bool AddFriendToParty(string username)
	{
		if (_friendsToInvite.Count >= 2)
		{
			return false;
		}
		ShowStartGameButton();
		// The start button is shown even when the name is already queued. A repeat name returns
		// true without adding a second entry or sending another invitation.
		MiniFriendActivity existingFriend = _friendsToInvite.FirstOrDefault(f => f.Username == username);
		if (existingFriend != null)
		{
			return true;
		}

		// Creates the queued entry, adds it to the list and tells the XMPP client to add the game
		// invitation, so panel, list and client stay matched.
		dfControl control = QueuedFriedsScrollPanel.AddPrefab(MiniFriendStatusPrefab.gameObject);
		MiniFriendActivity miniFriendActivity = control.GetComponent<MiniFriendActivity>();
		miniFriendActivity.Setup(username, XmppStatus.Online, this, true);
		_friendsToInvite.Add(miniFriendActivity);
		XmppClient.instance.AddFriendInvitationToGame(username);
		return true;
	}

	private void ShowStartGameButton()
	{
		StartGameButton.Show();
	}

	/// <summary>
	/// Undoes AddFriendToParty for one name: it removes the queued entry and the client invitation,
	/// hides the start button once the queue is empty, and hides the active icon on the friend's
	/// online or in-game entry.
	/// </summary>
	public void RemoveFriendFromParty(string username)
	{
		MiniFriendActivity existingFriend = _friendsToInvite.FirstOrDefault(activity => activity.Username == username);
		if (existingFriend == null)
		{
			return;
		}
		QueuedFriedsScrollPanel.RemoveControl(existingFriend.MainPanel);
		_friendsToInvite.Remove(existingFriend);
		XmppClient.instance.RemoveFriendInvitationFromGame(username);

		if (_friendsToInvite.Count <= 0)
		{
			HideStartGameButton();
		}

		MiniFriendActivity existingMiniFriend = _miniFriendsActivities.FirstOrDefault(a => a.Username == username);

		if (existingMiniFriend != null)
		{
			existingMiniFriend.ActiveIconControl.Hide();
		}
	}

	/// <summary>
	/// XmppClient.instance is checked before any handler is removed. Matchmaking and the play menu
	/// are each checked too, since either may be missing.
	/// </summary>
	private void OnDestroy()
	{
		if (XmppClient.instance != null)
		{
			XmppClient.instance.OnReconnect -= OnReconnect;
			XmppClient.instance.OnXmppStatusReceived -= UserXmppStatusReceived;
			XmppClient.instance.OnAddContact -= OnAddContact;
			XmppClient.instance.OnRemoveContact -= OnRemoveContact;
			XmppClient.instance.OnXmppBecomeFriendInvitationReceived -= OnInvitationRecieved;
			XmppClient.instance.OnXmppBecomeFriendInvitationRemove -= OnFriendInvitationRemove;
			XmppClient.instance.OnMatchMakinInitialized -= InitializeMatchMakingEvents;
			if (XmppClient.instance.matchmakingWithFriends != null)
			{
				XmppClient.instance.matchmakingWithFriends.onLobbyCancel -= OnRoomLobbyCancel;
			}
			if (UIPlayMenu.instance != null)
			{
				UIPlayMenu.instance.onMatchmakingEnter -= DisableStartGame;
				UIPlayMenu.instance.onMatchmakingExit -= EnableStartGame;
			}
		}
	}
}
