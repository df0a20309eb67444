using System;

/// <summary>
/// A chat message received over XMPP. Stamp is set only for messages the server stored while the
/// user was offline.
/// </summary>
public class XmppMessage
{
    public string From;
    public string Message;
    public DateTime? Stamp;

    public XmppMessage(string from, string message)
    {
        From = from;
        Message = message;
    }
}
