/*
 * Runs a dialog for matchmaking with friends, switching between a list of invited contacts showing
 * their progress, an incoming-invitation prompt with accept and reject buttons, and a cancellation
 * notice. Button handlers are wired in Awake. Game-state, quick-game and XMPP events are
 * subscribed in Start and removed in OnDestroy. Friend-matchmaking events are hooked once:
 * directly if that object already exists, otherwise when the XMPP client signals it was
 * initialized. The dialog hides itself when a quick game begins or the game state reaches level
 * loading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Menu.Play;
using Assets._Manager;
using Assets._Network;
using MatchmakingClient;
using UnityEngine;

public class UIFriendsConnectingDialog : _GUI._Daikon.Core.UIElement
{
	
	public dfScrollPanel PlayersScrollPanel;
	public UIWaitForFriendActivity ActivityPrefab;
    
	
	public dfControl ProgressPanel;
	
	
	public dfControl SearchCancelledPanel;
	public dfLabel SearchCancelledText;
	
	
	public dfControl InvitationPanel;
	public dfControl CloseWindowOnDisconnectButton;
	public dfLabel InvitingPlayerName;
	public dfControl RejectInvitationButton;
	public dfControl AcceptInvitationButton;
	public dfControl CancelGameSearchButton;
	/// <summary>
	/// Static handle to the live dialog, set in Awake and cleared in OnDestroy.
	/// </summary>
	public static UIFriendsConnectingDialog instance;
	/// <summary>
	/// Keeps InitializeMatchMakingEvents from subscribing twice if both Start and the initialized
	/// event reach it.
	/// </summary>
	private bool _initedMatchMaking = false;

	protected override void Awake()
	{
		base.Awake();
		
		instance = this;
		CloseWindowOnDisconnectButton.Click += OnCloseWindowOnDisconnect;
		RejectInvitationButton.Click += OnRejectInvitationClick;
		AcceptInvitationButton.Click += OnAcceptInvitationClick;
		CancelGameSearchButton.Click += OnGameCancelClick;
	}


	private void OnMatchMakingStatusUpdate(QuickgameData.QuickgameStatus code, int waittimeinseconds)
	{
		if (code == QuickgameData.QuickgameStatus.QUICKGAME_BEGIN)
		{
			Hide();
		}
	}

	private void OnGameCancelClick(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		UIPlayMenu.instance.ExitMatchmaking(true);
		Hide();
	}

	void OnGameStateChange(GameStateType state)
	{
		// Depends on the enum's declared order, so LOADING_LEVEL and every state declared after it
		// hide the dialog.
		if (state >= GameStateType.LOADING_LEVEL)
		{ 
			Hide();
		}
	}

	protected override void Start()
	{
		base.Start();
		GameStateManager.instance.onStateChanged += OnGameStateChange;
		QuickGameClient.Instance.OnStatusUpdate += OnMatchMakingStatusUpdate;
		XmppClient.instance.OnInitializeGameWithFriends += ShowProgress;
		XmppClient.instance.OnMatchMakinInitialized += InitializeMatchMakingEvents;
		// When the matchmaking object already exists at Start, the handlers are hooked here
		// instead of waiting for the initialized event.
		if (XmppClient.instance.matchmakingWithFriends != null)
		{
			InitializeMatchMakingEvents();
		}
	}

	private void InitializeMatchMakingEvents()
	{
		if (_initedMatchMaking)
		{
			return;
		}
		XmppClient.instance.matchmakingWithFriends.onLobbyCancel += OnRoomLobbyCancel;  
		XmppClient.instance.matchmakingWithFriends.onInvitationReceived += OnGameInvitationRecieved;
		XmppClient.instance.matchmakingWithFriends.onInvitationAccept += OnGameInvitationeAccept;
		_initedMatchMaking = true;
	}

	void OnAcceptInvitationClick(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		XmppClient.instance.matchmakingWithFriends.AnswerToCurrentInvite(true);
		// Accepting moves straight to the progress view, filled with the party members the client
		// currently holds.
		ShowProgress(XmppClient.instance.CurrentRecievedPartyMembers());
	}

	void OnRejectInvitationClick(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		XmppClient.instance.matchmakingWithFriends.AnswerToCurrentInvite(false);
		Hide();
	}

	private void OnDestroy()
	{
		instance = null;
		if (GameStateManager.instance != null)
		{
			GameStateManager.instance.onStateChanged -= OnGameStateChange;
		}
		QuickGameClient.Instance.OnStatusUpdate -= OnMatchMakingStatusUpdate;
		if (XmppClient.instance != null)
		{
			XmppClient.instance.OnInitializeGameWithFriends -= ShowProgress;
			XmppClient.instance.OnMatchMakinInitialized -= InitializeMatchMakingEvents;
			if (XmppClient.instance.matchmakingWithFriends != null)
			{
				XmppClient.instance.matchmakingWithFriends.onLobbyCancel -= OnRoomLobbyCancel;  
				XmppClient.instance.matchmakingWithFriends.onInvitationReceived -= OnGameInvitationRecieved;
				XmppClient.instance.matchmakingWithFriends.onInvitationAccept -= OnGameInvitationeAccept;
			}
		}
	}
	
	private UIWaitForFriendActivity AddActivityPlayerItem(string xmppContact)
	{
		var item = PlayersScrollPanel.AddPrefab(ActivityPrefab.gameObject);
		var view = item.GetComponent<UIWaitForFriendActivity>();
		view.Setup(xmppContact);
		view.Hide();
		view.Show();
		return view;
	}
    
	private void OnGameInvitationeAccept(string username)
	{
		// Linear search over the panel's children by username. Only the first matching row is
		// updated, and an unknown name changes nothing.
		for (int i = 0; i < PlayersScrollPanel.Controls.Count; i++)
		{
			var view = PlayersScrollPanel.Controls[i].GetComponent<UIWaitForFriendActivity>();
			if (view != null && username == view.Username)
			{
				view.AcceptedInvite();
				return;
			}
		}
	}
    
	/// <summary>
	/// Reached only through OnRoomLobbyCancel, which marks the player who left as rejected.
	/// </summary>
	private void OnGameInvitationeReject(string username)
	{
		for (int i = 0; i < PlayersScrollPanel.Controls.Count; i++)
		{
			var view = PlayersScrollPanel.Controls[i].GetComponent<UIWaitForFriendActivity>();
			if (view != null && username == view.Username)
			{
				view.RejectInvite();
				return;
			}
		}
	}

	private void OnGameInvitationRecieved(string username)
	{
		ShowInvitationPanel(username);
	}
    
	public void ShowProgress(IEnumerable<string> contacts)
	{
		// Clearing first keeps repeated calls from stacking rows from an earlier party.
		PlayersScrollPanel.Clear();
		Show();
		HideCancelPanel();
		HideInvitePanel();
		ProgressPanel.Show();


		foreach (var xmppContact in contacts)
		{
			var progressViews = AddActivityPlayerItem(xmppContact);
			// Contacts whose invite is already in the Accepted state are marked at once instead of
			// waiting for an accept event.
			if (XmppClient.instance.matchmakingWithFriends.CurrentInvites.FirstOrDefault(it => it.Name == xmppContact && it.State == MatchmakingInviteState.Accepted) != null)
			{
				progressViews.AcceptedInvite();
			}
		}
	}

	private void ShowInvitationPanel(string username)
	{
		Show();
		SearchCancelledPanel.Hide();
		ProgressPanel.Hide();
		InvitationPanel.Show();


		InvitingPlayerName.Text = username;
	}

	private void ShowCancelPanel(string player)
	{
		Show();
		if (player != null)
		{
			// For player "Bob" the text is "Bob", a space, the player-left string, a newline, then
			// the party-cancelled string.
			SearchCancelledText.Text = player +" "+ LanguageManager.GetLocalizedString(LocalizationKey.HUD_PLAYER_LEFT) + "\n" +
										LanguageManager.GetLocalizedString(LocalizationKey.PARTY_CANCELED);
		}
		else
		{
			SearchCancelledText.Text = LanguageManager.GetLocalizedString(LocalizationKey.PARTY_CANCELED);
		}

		SearchCancelledPanel.Show();
		ProgressPanel.Hide();
		InvitationPanel.Hide();
	}

	private void HideInvitePanel()
	{
		InvitationPanel.Hide();
	}

	private void OnCloseWindowOnDisconnect(dfControl dfControl, dfMouseEventArgs mouseevent)
	{
		Hide();
	}

	void OnRoomLobbyCancel(string byPlayer)
	{
		OnGameInvitationeReject(byPlayer);
		// A named player leaves their row marked rejected for one second before the notice
		// appears. A null player shows the generic notice at once.
		if (byPlayer!=null)
		{
			StartCoroutine(HideAfter(1, byPlayer));
		}
		else
		{
			Hide();
			ShowCancelPanel(null);
		}
	}

	IEnumerator HideAfter(float seconds, string player)
	{
		yield return new WaitForSeconds(seconds);
		// ShowCancelPanel calls Show again, so the dialog ends up visible with only the
		// cancellation panel open.
		Hide();
		ShowCancelPanel(player);
	}

	private void HideCancelPanel()
	{
		SearchCancelledPanel.Hide();
	}
}
