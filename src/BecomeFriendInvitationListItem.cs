/*
 * One row in the pending friend-invitation list. Setup stores the contact and shows its name, and
 * the accept and decline buttons wired in Awake pass that stored contact to the shared XmppClient
 * singleton.
 */
using UnityEngine;

using Assets._Manager;

public class BecomeFriendInvitationListItem : MonoBehaviour
{
    public dfButton AcceptButton;
    public dfButton DeclineButton;
    public dfLabel UsernameLabel;
    public dfLabel Level;

    /// <summary>
    /// Reads the stored contact, so reading it before Setup has run throws a
    /// NullReferenceException.
    /// </summary>
    public string Username { get { return _contact.Name; } }

    private dfControl _mainControl;
    public dfControl MainControl { get { return _mainControl; } }

    private XmppContact _contact;

    public void Awake()
    {
        AcceptButton.Click += OnAcceptButtonClick;
        DeclineButton.Click += OnDeclineButtonClick;
       
        _mainControl = this.GetComponent<dfControl>();
    }

    public void Setup(XmppContact contact)
    {
        _contact = contact;
        UsernameLabel.Text = _contact.Name;
    }

    private void OnDeclineButtonClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        PersistentSingleton<XmppClient>.instance.RejectInvitation(_contact);
    }
    
    private void OnAcceptButtonClick(dfControl control, dfMouseEventArgs mouseevent)
    {
        PersistentSingleton<XmppClient>.instance.AcceptInvitation(_contact);
    }
}
