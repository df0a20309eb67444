using System;

namespace Assets._Network
{
    /// <summary>
    /// Sends and receives text messages between users (the friends chat).
    /// </summary>
    public interface IMessageClient
    {
        string UserName { get; }

        /// <summary>
        /// Sender user name and message text.
        /// </summary>
        event Action<string, string> OnMessageReceived;

        void SendMessage(string receiver, string message);
    }
}
