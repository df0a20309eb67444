using System;

/// <summary>
/// A friend on the XMPP roster: the user name, its status and when it was last active.
/// </summary>
public class XmppContact
{
    public string Name { get; private set; }
    public string NameLowerCase { get; private set; }
    public XmppStatus Status;
    public DateTime LastActivity;

    public XmppContact(string name)
    {
        Name = name ?? string.Empty;
        NameLowerCase = Name.ToLower();
        Status = XmppStatus.Offline;
        LastActivity = DateTime.MinValue;
    }

    public string JID
    {
        get { return NameLowerCase + "@" + XmppClient.server; }
    }

    /// <summary>
    /// Time since the last activity in its largest whole unit, or an empty text when it is unknown.
    /// </summary>
    public string LastActivityString
    {
        get
        {
            if (LastActivity == DateTime.MinValue)
                return string.Empty;
            TimeSpan span = DateTime.UtcNow - LastActivity;
            if (span.TotalDays >= 1)
                return (int)span.TotalDays + "d";
            if (span.TotalHours >= 1)
                return (int)span.TotalHours + "h";
            return Math.Max(0, (int)span.TotalMinutes) + "m";
        }
    }

    public override string ToString()
    {
        return Name + " " + Status;
    }
}
