/*
 * Three EventArgs payloads for network events: a start time, a command return code, and a return
 * code paired with a Room. Each value is set once in the constructor behind a private setter, so
 * handlers can only read it.
 */
using System;

namespace Assets._Network.Delegates
{
    public class StartArgs : EventArgs
    {
        public StartArgs(int time)
        {
            StartTime = time;
        }

        public int StartTime { get; private set; }
    }

    public class CommandArgs : EventArgs
    {
        public CommandArgs(short returnCode)
        {
            ReturnCode = returnCode;
        }

        public short ReturnCode { get; private set; }
    }

    public class RoomArgs : EventArgs
    {
        public RoomArgs(short returnCode, Room room)
        {
            ReturnCode = returnCode;
            Room = room;
        }

        public short ReturnCode { get; private set; }

        public Room Room { get; private set;}
    }
}
