// Stand-in for Matrix.Xmpp.Client.XmppClient and its helpers (MatriX XMPP): the client checks the licence on Open(); no key is accepted, so every connection is refused with OnError then OnClose.
using System;
using Matrix.License;
using Matrix.Xml;
using Matrix.Xmpp.Register;
using Matrix.Xmpp.Roster;
using Matrix.Xmpp.RosterItemExchange;
using Matrix.Xmpp.Sasl;

namespace Matrix.Xmpp.Client
{
    public class IqEventArgs : EventArgs
    {
        public Iq Iq { get; private set; }
    }

    public class MessageEventArgs : EventArgs
    {
        public Message Message { get; private set; }
    }

    public class PresenceEventArgs : EventArgs
    {
        public Presence Presence { get; private set; }
    }

    public class RosterEventArgs : EventArgs
    {
        public RosterItem RosterItem { get; private set; }
    }

    /// <summary>Sends iqs and calls back with the answer; with no connection nothing is sent and no answer comes.</summary>
    public class IqFilter
    {
        private readonly XmppClient client;

        public IqFilter(XmppClient client)
        {
            this.client = client;
        }

        public void SendIq(Iq iq, EventHandler<IqEventArgs> callback)
        {
            client.Send(iq);
        }
    }

    public class XmppClient
    {
        private bool connected;

        public XmppClient()
        {
            IqFilter = new IqFilter(this);
            Show = Show.NONE;
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public string Resource { get; set; }
        public string XmppDomain { get; set; }
        public string Status { get; set; }
        public Show Show { get; set; }
        public bool Compression { get; set; }
        public bool StartTls { get; set; }
        public bool AutoReplyToPing { get; set; }
        public bool AutoRoster { get; set; }
        public bool RegisterNewAccount { get; set; }
        public IqFilter IqFilter { get; private set; }

        public event EventHandler<RegisterEventArgs> OnRegisterInformation;
        public event EventHandler<IqEventArgs> OnRegisterError;
        public event EventHandler<Matrix.EventArgs> OnRegister;
        public event EventHandler<SaslEventArgs> OnAuthError;
        public event EventHandler<IqEventArgs> OnBindError;
        public event EventHandler<ExceptionEventArgs> OnError;
        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<IqEventArgs> OnIq;
        public event EventHandler<Matrix.EventArgs> OnRosterStart;
        public event EventHandler<Matrix.EventArgs> OnRosterEnd;
        public event EventHandler<RosterEventArgs> OnRosterItem;
        public event EventHandler<PresenceEventArgs> OnPresence;
        public event EventHandler<Matrix.EventArgs> OnClose;
        public event EventHandler<Matrix.EventArgs> OnLogin;

        public void SetUsername(string username)
        {
            Username = username;
        }

        public void SetResource(string resource)
        {
            Resource = resource;
        }

        public void SetXmppDomain(string xmppDomain)
        {
            XmppDomain = xmppDomain;
        }

        /// <summary>
        /// Opens the connection. The licence is checked first and no key is accepted, so OnError
        /// reports the refusal and OnClose follows, as for a refused connection.
        /// </summary>
        public void Open()
        {
            if (!LicenseManager.IsValid)
            {
                connected = false;
                EventHandler<ExceptionEventArgs> error = OnError;
                if (error != null)
                {
                    error(this, new ExceptionEventArgs(new InvalidOperationException("MatriX: connection refused. " + LicenseManager.Error)));
                }
                EventHandler<Matrix.EventArgs> close = OnClose;
                if (close != null)
                {
                    close(this, new Matrix.EventArgs());
                }
            }
        }

        /// <summary>Ends an open connection; OnClose fires only if there was one.</summary>
        public void Close()
        {
            if (!connected)
            {
                return;
            }
            connected = false;
            EventHandler<Matrix.EventArgs> close = OnClose;
            if (close != null)
            {
                close(this, new Matrix.EventArgs());
            }
        }

        /// <summary>Sends a stanza; without a connection nothing is sent.</summary>
        public void Send(XmppXElement element)
        {
        }

        public void SendPresence(Show show)
        {
            Show = show;
            Presence presence = new Presence();
            presence.Show = show;
            presence.Status = Status;
            Send(presence);
        }
    }

    public class PresenceManager
    {
        private readonly XmppClient client;

        public PresenceManager(XmppClient client)
        {
            this.client = client;
        }

        public event EventHandler<PresenceEventArgs> OnSubscribe;
        public event EventHandler<PresenceEventArgs> OnUnavailablePresence;

        public void Subscribe(Jid to)
        {
            SendPresence(to, PresenceType.subscribe);
        }

        public void ApproveSubscriptionRequest(Jid to)
        {
            SendPresence(to, PresenceType.subscribed);
        }

        public void DenySubscriptionRequest(Jid to)
        {
            SendPresence(to, PresenceType.unsubscribed);
        }

        private void SendPresence(Jid to, PresenceType type)
        {
            Presence presence = new Presence();
            presence.To = to;
            presence.Type = type;
            client.Send(presence);
        }
    }

    public class RosterManager
    {
        private readonly XmppClient client;

        public RosterManager(XmppClient client)
        {
            this.client = client;
        }

        public event EventHandler<RosterExchangeEventArgs> OnRosterExchange;

        public void Update(Jid jid)
        {
            SendRosterSet(jid, null);
        }

        public void Remove(Jid jid)
        {
            SendRosterSet(jid, Subscription.remove);
        }

        private void SendRosterSet(Jid jid, Subscription? subscription)
        {
            Iq iq = new Iq();
            iq.Type = IqType.set;
            XmppXElement query = new XmppXElement("jabber:iq:roster", "query");
            RosterItem item = new RosterItem();
            item.Jid = jid;
            if (subscription.HasValue)
            {
                item.Subscription = subscription.Value;
            }
            query.Add(item);
            iq.Add(query);
            client.Send(iq);
        }
    }
}
