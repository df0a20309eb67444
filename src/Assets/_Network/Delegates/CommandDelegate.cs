/*
 * Callback type with a sender object and EventArgs, used for command notifications.
 */
using System;

namespace Assets._Network.Delegates {
	public delegate void CommandDelegate(Object oSender, EventArgs oEventArgs);
}
