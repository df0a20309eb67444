/*
 * General callback type with a sender and EventArgs, the same signature as CommandDelegate.
 */
using System;

namespace Assets._Others {
	public delegate void SimpleEvent(object oSender, EventArgs oEventArgs);
}
