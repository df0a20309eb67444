using UnityEngine;

/// <summary>
/// The friends' views: the friends menu's three pages, the mini friends menu beside the main
/// menu's pages, and the dialog of a game with friends. Their list rows are prefabs that
/// FillControls makes, with the fields the code does not place.
/// </summary>
public static partial class ProgramStart
{
    /// <summary>
    /// The friends menu's category buttons and pages (contacts, finding a player, invitations
    /// received), each page holding its list; the mini friends menu on the main menu, whose mode
    /// handlers the play menu's PVP and COOP buttons call.
    /// </summary>
    static void FriendsMenus(GameObject main, UIFriendsMenu friends)
    {
        GameObject go = friends.gameObject;
        friends.ContactsCategoryButton = Control<dfCheckbox>(go, "ContactsCategoryButton");
        friends.SearchFriendCategoryButton = Control<dfCheckbox>(go, "SearchFriendCategoryButton");
        friends.PendingInvitesCategoryButton = Control<dfCheckbox>(go, "PendingInvitesCategoryButton");
        friends.ContactsPanel = Control<dfPanel>(go, "ContactsPanel");
        friends.ContactsScrollPanel = Control<dfScrollPanel>(friends.ContactsPanel.gameObject, "ContactsScrollPanel");
        friends.AddFriendPanel = Control<dfPanel>(go, "AddFriendPanel");
        friends.SearchUsernameLabel = Control<dfTextbox>(friends.AddFriendPanel.gameObject, "SearchUsernameLabel");
        friends.SearchForFriend = Control<dfButton>(friends.AddFriendPanel.gameObject, "SearchForFriend");
        friends.InviteFriendScrollPanel = Control<dfScrollPanel>(friends.AddFriendPanel.gameObject, "InviteFriendScrollPanel");
        friends.PendingInvitationsPanel = Control<dfPanel>(go, "PendingInvitationsPanel");
        friends.PendingInvitationsScrollPanel = Control<dfScrollPanel>(friends.PendingInvitationsPanel.gameObject, "PendingInvitationsScrollPanel");
        StartHidden(friends.AddFriendPanel, friends.PendingInvitationsPanel);

        var mini = View<UIMiniFriendsMenu>(main, "MiniFriendsMenu");
        mini.ShowMiniFriendsButton = Control<dfButton>(mini.gameObject, "ShowMiniFriendsButton");
        mini.MiniFriendsMenuContainer = Control<dfPanel>(mini.gameObject, "MiniFriendsMenuContainer");
        GameObject container = mini.MiniFriendsMenuContainer.gameObject;
        mini.CloseWindowControl = Control<dfButton>(container, "CloseWindowControl");
        mini.ShowFriendsMenuButton = Control<dfButton>(container, "ShowFriendsMenuButton");
        mini.TabStrip = Control<dfTabstrip>(container, "TabStrip");
        foreach (string tab in new[] { "OnlineTab", "InGameTab", "PartyTab" })
            Control<dfButton>(mini.TabStrip.gameObject, tab);
        mini.TabStrip.TabPages = Control<dfTabContainer>(container, "TabPages");
        GameObject pages = mini.TabStrip.TabPages.gameObject;
        mini.OnlineFriendsScrollPanel = Control<dfScrollPanel>(pages, "OnlineFriendsScrollPanel");
        mini.InGameFriendsScrollPanel = Control<dfScrollPanel>(pages, "InGameFriendsScrollPanel");
        mini.QueuedFriedsScrollPanel = Control<dfScrollPanel>(pages, "QueuedFriedsScrollPanel");
        mini.TabStrip.TabPages.SelectedIndex = 0;
        mini.NoFriendsAvilable = Control<dfLabel>(container, "NoFriendsAvilable");
        mini.StartGameButton = Control<dfButton>(container, "StartGameButton");
        StartHidden(mini.MiniFriendsMenuContainer);

        Bind(FindDeep(main.transform, "PVPButton").GetComponent<dfControl>(), mini, "SetPVPMode");
        Bind(FindDeep(main.transform, "COOPButton").GetComponent<dfControl>(), mini, "SetCOOPMode");
    }

    /// <summary>
    /// The dialog of a game with friends: the progress page (a row for each friend and the cancel
    /// button), the page of a cancelled search, and the page of an invitation received.
    /// </summary>
    static void FriendsConnectingDialogView(UIFriendsConnectingDialog dialog)
    {
        GameObject go = dialog.gameObject;
        dialog.ProgressPanel = Control<dfPanel>(go, "ProgressPanel");
        dialog.PlayersScrollPanel = Control<dfScrollPanel>(dialog.ProgressPanel.gameObject, "PlayersScrollPanel");
        dialog.CancelGameSearchButton = Control<dfButton>(dialog.ProgressPanel.gameObject, "CancelGameSearchButton");
        dialog.SearchCancelledPanel = Control<dfPanel>(go, "SearchCancelledPanel");
        dialog.SearchCancelledText = Control<dfLabel>(dialog.SearchCancelledPanel.gameObject, "SearchCancelledText");
        dialog.CloseWindowOnDisconnectButton = Control<dfButton>(dialog.SearchCancelledPanel.gameObject, "CloseWindowOnDisconnectButton");
        dialog.InvitationPanel = Control<dfPanel>(go, "InvitationPanel");
        dialog.InvitingPlayerName = Control<dfLabel>(dialog.InvitationPanel.gameObject, "InvitingPlayerName");
        dialog.AcceptInvitationButton = Control<dfButton>(dialog.InvitationPanel.gameObject, "AcceptInvitationButton");
        dialog.RejectInvitationButton = Control<dfButton>(dialog.InvitationPanel.gameObject, "RejectInvitationButton");
    }
}
