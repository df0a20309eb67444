/*
 * Shows the state of an invite to a friend. Setup hides both state controls, then stores and
 * displays the username. AcceptedInvite or RejectInvite later reveals the matching control.
 */
using _GUI._Daikon.Core;

using System;

using UnityEngine;
using Random = UnityEngine.Random;
using Object = System.Object;

public class UIWaitForFriendActivity : _GUI._Daikon.Core.UIElement
{
    public dfControl ActiveControl;

    public dfControl RejectControl;

    public dfLabel PlayerName;

    private string _username = string.Empty;

    public string Username
    {
        get { return _username; }
    }

    public void AcceptedInvite()
    {
        ActiveControl.Show();
    }

    public void RejectInvite()
    {
        // RejectControl is optional and is null-checked here and in Setup, while ActiveControl and
        // PlayerName are used without a check.
        if(RejectControl != null)
            RejectControl.Show();
    }

    public void Setup(string username)
    {
        ActiveControl.Hide();
        if(RejectControl != null)
            RejectControl.Hide();
        _username = username;
        PlayerName.Text = _username;
    }
}
