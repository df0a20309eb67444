// Stand-in for MatriX XMPP's base types (Matrix namespace: EventArgs, ExceptionEventArgs, Jid; Matrix.Xml.XmppXElement; Matrix.License.LicenseManager).
using System;
using System.Xml.Linq;

namespace Matrix
{
    public class EventArgs : System.EventArgs
    {
        public object State { get; set; }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception ex)
        {
            Exception = ex;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>An XMPP address: user@server/resource.</summary>
    public class Jid
    {
        public Jid(string jid)
        {
            string rest = jid ?? string.Empty;
            int slash = rest.IndexOf('/');
            if (slash >= 0)
            {
                Resource = rest.Substring(slash + 1);
                rest = rest.Substring(0, slash);
            }
            int at = rest.IndexOf('@');
            if (at >= 0)
            {
                User = rest.Substring(0, at);
                Server = rest.Substring(at + 1);
            }
            else
            {
                Server = rest;
            }
        }

        public string User { get; private set; }

        public string Server { get; private set; }

        public string Resource { get; private set; }

        public string Bare
        {
            get { return string.IsNullOrEmpty(User) ? Server : User + "@" + Server; }
        }

        public static implicit operator Jid(string jid)
        {
            return jid == null ? null : new Jid(jid);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Resource) ? Bare : Bare + "/" + Resource;
        }

        public override bool Equals(object obj)
        {
            Jid other = obj as Jid;
            return other != null && string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return ToString().ToLowerInvariant().GetHashCode();
        }
    }
}

namespace Matrix.Xml
{
    /// <summary>An XML element of an XMPP stream.</summary>
    public class XmppXElement : XElement
    {
        public XmppXElement(string ns, string tagName) : base(XName.Get(tagName, ns ?? string.Empty))
        {
        }

        public bool HasAttribute(string name)
        {
            return Attribute(name) != null;
        }

        public string GetAttribute(string name)
        {
            XAttribute attribute = Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        public void SetAttribute(string name, string value)
        {
            SetAttributeValue(name, value);
        }

        protected string GetTag(string name)
        {
            XElement child = Element(XName.Get(name, Name.NamespaceName));
            return child == null ? null : child.Value;
        }

        protected void SetTag(string name, string value)
        {
            SetElementValue(XName.Get(name, Name.NamespaceName), value);
        }

        protected T Child<T>() where T : XElement
        {
            foreach (XElement element in Elements())
            {
                T found = element as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

namespace Matrix.License
{
    /// <summary>Holds the licence key set by the application. No key is accepted, so connections are refused.</summary>
    public static class LicenseManager
    {
        private static string licenseKey;

        public static void SetLicense(string licenseKey)
        {
            LicenseManager.licenseKey = licenseKey;
        }

        /// <summary>
        /// The key stored by SetLicense is never checked here: IsValid is false whatever key was
        /// set, so Error only picks which refusal text to show.
        /// </summary>
        internal static bool IsValid
        {
            get { return false; }
        }

        internal static string Error
        {
            get { return string.IsNullOrEmpty(licenseKey) ? "No licence key set." : "The licence key is not valid."; }
        }
    }
}
