// Stand-in for Matrix.Xmpp.Client.XmppClient and its helpers (MatriX XMPP): the client checks the licence on Open(); no key is accepted, so every connection is refused with OnError then OnClose.
// Behind that refusal a test plays the XMPP server: its own calls (ServerLogin, ServerSends) raise the events that the server's answers raise, and Sent holds what the client sent.
using System;
using System.Collections.Generic;
using System.Linq;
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
        internal IqEventArgs(Iq iq)
        {
            Iq = iq;
        }

        public Iq Iq { get; private set; }
    }

    public class MessageEventArgs : EventArgs
    {
        internal MessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }

    public class PresenceEventArgs : EventArgs
    {
        internal PresenceEventArgs(Presence presence)
        {
            Presence = presence;
        }

        public Presence Presence { get; private set; }
    }

    public class RosterEventArgs : EventArgs
    {
        internal RosterEventArgs(RosterItem rosterItem)
        {
            RosterItem = rosterItem;
        }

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
        private static volatile XmppClient last;
        private volatile bool connected;
        private volatile bool refused;

        public XmppClient()
        {
            IqFilter = new IqFilter(this);
            Show = Show.NONE;
            Sent = new List<XmppXElement>();
            last = this;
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
                refused = true;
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
            if (!connected)
            {
                return;
            }
            lock (Sent)
            {
                Sent.Add(element);
            }
        }

        // ---- the XMPP server's side, played by a test's own calls ----

        /// <summary>
        /// Test-only: the client the application listens to once its connection was refused: the
        /// last one made, refused, with its login handler still set (null while there is none).
        /// </summary>
        public static XmppClient Refused
        {
            get
            {
                XmppClient client = last;
                return client != null && client.refused && client.OnLogin != null ? client : null;
            }
        }

        /// <summary>Test-only: what the client sent since the login, in order.</summary>
        public List<XmppXElement> Sent { get; private set; }

        /// <summary>Test-only: the server accepts the login; stanzas are sent from now on.</summary>
        public void ServerLogin()
        {
            connected = true;
            Raise(OnLogin, new Matrix.EventArgs());
        }

        /// <summary>
        /// Test-only: a stanza from the server, raised as the client raises it: a message, a
        /// presence, the roster (a roster result: its start, each item and its end; a roster push:
        /// each item) or another iq.
        /// </summary>
        public void ServerSends(XmppXElement stanza)
        {
            if (stanza is Message)
            {
                Raise(OnMessage, new MessageEventArgs((Message)stanza));
                return;
            }
            if (stanza is Presence)
            {
                Raise(OnPresence, new PresenceEventArgs((Presence)stanza));
                return;
            }
            Iq iq = (Iq)stanza;
            XmppXElement query = iq.Query;
            if (query == null || query.Name.NamespaceName != "jabber:iq:roster")
            {
                Raise(OnIq, new IqEventArgs(iq));
                return;
            }
            bool whole = iq.Type == IqType.result;
            if (whole)
            {
                Raise(OnRosterStart, new Matrix.EventArgs());
            }
            foreach (RosterItem item in query.Elements().OfType<RosterItem>())
            {
                Raise(OnRosterItem, new RosterEventArgs(item));
            }
            if (whole)
            {
                Raise(OnRosterEnd, new Matrix.EventArgs());
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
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
            client.OnPresence += OnPresence;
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

        /// <summary>A subscription request and a contact going offline get events of their own.</summary>
        private void OnPresence(object sender, PresenceEventArgs e)
        {
            EventHandler<PresenceEventArgs> handler = e.Presence.Type == PresenceType.subscribe ? OnSubscribe
                : e.Presence.Type == PresenceType.unavailable ? OnUnavailablePresence : null;
            if (handler != null)
            {
                handler(this, e);
            }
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
