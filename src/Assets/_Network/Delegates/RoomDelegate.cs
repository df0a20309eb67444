/*
 * Has the same sender and EventArgs signature as CommandDelegate, but is declared as a separate
 * type for rooms.
 */
using System;

namespace Assets._Network.Delegates {
	public delegate void RoomDelegate(Object oSender, EventArgs oEventArgs);
}
