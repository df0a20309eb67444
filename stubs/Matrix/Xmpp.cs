// Stand-in for MatriX XMPP's stanza types and enums (Matrix.Xmpp: Show, IqType; Matrix.Xmpp.Client: Message, Presence, Iq, LastIq, Error; roster, register, delay, SASL and roster-exchange types).
using System;
using Matrix.Xml;

namespace Matrix.Xmpp
{
    public enum Show
    {
        NONE = -1,
        away,
        chat,
        dnd,
        xa
    }

    public enum IqType
    {
        get,
        set,
        result,
        error
    }

    public enum PresenceType
    {
        available = -1,
        subscribe,
        subscribed,
        unsubscribe,
        unsubscribed,
        unavailable,
        error,
        probe
    }
}

namespace Matrix.Xmpp.Delay
{
    public class Delay : XmppXElement
    {
        public Delay() : base("urn:xmpp:delay", "delay")
        {
        }

        /// <summary>
        /// Here Stamp is a plain property kept apart from the element's XML, so it is not read from
        /// or written to the stamp attribute that an XEP-0203 delay element carries its time in; a
        /// parsed delay gives the default DateTime.
        /// </summary>
        public DateTime Stamp { get; set; }
    }
}

namespace Matrix.Xmpp.Client
{
    public class Stanza : XmppXElement
    {
        public Stanza(string tagName) : base("jabber:client", tagName)
        {
        }

        public Jid To
        {
            get { string to = GetAttribute("to"); return to == null ? null : new Jid(to); }
            set { SetAttribute("to", value == null ? null : value.ToString()); }
        }

        public Jid From
        {
            get { string from = GetAttribute("from"); return from == null ? null : new Jid(from); }
            set { SetAttribute("from", value == null ? null : value.ToString()); }
        }

        public string Id
        {
            get { return GetAttribute("id"); }
            set { SetAttribute("id", value); }
        }
    }

    public class Message : Stanza
    {
        public Message() : base("message")
        {
        }

        public string Body
        {
            get { return GetTag("body"); }
            set { SetTag("body", value); }
        }

        public Matrix.Xmpp.Delay.Delay Delay
        {
            get { return Child<Matrix.Xmpp.Delay.Delay>(); }
        }
    }

    public class Presence : Stanza
    {
        public Presence() : base("presence")
        {
        }

        public Show Show
        {
            get
            {
                string show = GetTag("show");
                Show value;
                return show != null && Enum.TryParse(show, out value) ? value : Show.NONE;
            }
            set { SetTag("show", value == Show.NONE ? null : value.ToString()); }
        }

        public PresenceType Type
        {
            get
            {
                string type = GetAttribute("type");
                PresenceType value;
                return type != null && Enum.TryParse(type, out value) ? value : PresenceType.available;
            }
            set { SetAttribute("type", value == PresenceType.available ? null : value.ToString()); }
        }

        public string Status
        {
            get { return GetTag("status"); }
            set { SetTag("status", value); }
        }
    }

    public class Error : XmppXElement
    {
        public Error() : base("jabber:client", "error")
        {
        }
    }

    public class Iq : Stanza
    {
        public Iq() : base("iq")
        {
        }

        public IqType Type
        {
            get
            {
                string type = GetAttribute("type");
                IqType value;
                return type != null && Enum.TryParse(type, out value) ? value : IqType.get;
            }
            set { SetAttribute("type", value.ToString()); }
        }

        public XmppXElement Query
        {
            get { return Child<XmppXElement>(); }
        }

        public Error Error
        {
            get { return Child<Error>(); }
        }
    }

    /// <summary>An iq asking for a contact's last activity (XEP-0012).</summary>
    public class LastIq : Iq
    {
        public LastIq()
        {
            Add(new XmppXElement("jabber:iq:last", "query"));
        }
    }
}

namespace Matrix.Xmpp.Roster
{
    public enum Subscription
    {
        none,
        to,
        from,
        both,
        remove
    }

    public enum Ask
    {
        NONE = -1,
        subscribe,
        unsubscribe
    }

    public class RosterItem : XmppXElement
    {
        public RosterItem() : base("jabber:iq:roster", "item")
        {
        }

        public Jid Jid
        {
            get { string jid = GetAttribute("jid"); return jid == null ? null : new Jid(jid); }
            set { SetAttribute("jid", value == null ? null : value.ToString()); }
        }

        public Subscription Subscription
        {
            get
            {
                string subscription = GetAttribute("subscription");
                Subscription value;
                return subscription != null && Enum.TryParse(subscription, out value) ? value : Subscription.none;
            }
            set { SetAttribute("subscription", value.ToString()); }
        }

        public Ask Ask
        {
            get
            {
                string ask = GetAttribute("ask");
                Ask value;
                return ask != null && Enum.TryParse(ask, out value) ? value : Ask.NONE;
            }
            set { SetAttribute("ask", value == Ask.NONE ? null : value.ToString()); }
        }
    }
}

namespace Matrix.Xmpp.Register
{
    public class Register : XmppXElement
    {
        public Register() : base("jabber:iq:register", "query")
        {
        }

        public string Username
        {
            get { return GetTag("username"); }
            set { SetTag("username", value); }
        }

        public string Password
        {
            get { return GetTag("password"); }
            set { SetTag("password", value); }
        }
    }

    public class RegisterEventArgs : EventArgs
    {
        /// <summary>
        /// Nothing in this stub sets Register, so it stays null, while the real event hands over
        /// the server's registration form.
        /// </summary>
        public Register Register { get; private set; }
    }
}

namespace Matrix.Xmpp.RosterItemExchange
{
    public class Exchange : XmppXElement
    {
        public Exchange() : base("http://jabber.org/protocol/rosterx", "x")
        {
        }
    }

    public class RosterExchangeEventArgs : EventArgs
    {
        public Exchange Exchange { get; private set; }
    }
}

namespace Matrix.Xmpp.Sasl
{
    public class SaslEventArgs : EventArgs
    {
    }
}
