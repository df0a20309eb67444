// Stand-in for the replay server: the replay a game master uploads (posted to a _replays/ folder
// of the data server) is stored in memory under its file name, and served from what was stored
// over HTTP on this machine (Address, "127.0.0.1:PORT", the region a reader names). When
// PROGRAM_SERVERS names the stand-in server program, the replays are stored there, shared by
// every copy of the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ServerLink;
using UnityEngine;

namespace Replays
{
    public class ReplayServer
    {
        /// <summary>The data server's host, which the uploads are posted to.</summary>
        public const string Host = "static.gamedata.example";

        const string Folder = "_replays/";

        public static readonly ReplayServer Default = new ReplayServer();

        readonly Dictionary<string, byte[]> stored = new Dictionary<string, byte[]>();
        readonly object linkSync = new object();
        Link link;
        TcpListener listener;

        /// <summary>
        /// A replay posted to a _replays/ folder (its "file" field) is stored under the file name;
        /// any other path is not the replay server's (null).
        /// </summary>
        public byte[] Answer(string path, WWWForm form)
        {
            int folder = path.IndexOf(Folder, StringComparison.Ordinal);
            if (folder < 0 || form == null || !form.fields.ContainsKey("file"))
                return null;
            Call("Store", path.Substring(folder + Folder.Length), form.fields["file"]);
            return Encoding.UTF8.GetBytes("OK");
        }

        /// <summary>The address the stored replays are downloaded from, listening from the first call.</summary>
        public string Address
        {
            get
            {
                lock (stored)
                {
                    if (listener == null)
                    {
                        listener = new TcpListener(IPAddress.Loopback, 0);
                        listener.Start();
                        new Thread(Listen) { IsBackground = true }.Start();
                    }
                    return "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                }
            }
        }

        /// <summary>Stores a replay ("Store") or finds one (null when none is stored).</summary>
        byte[] Call(string method, string name, byte[] replay = null)
        {
            if (!Link.Enabled)
                return Handle(method, name, replay);
            lock (linkSync)
            {
                if (link == null)
                    link = Link.Open(new Dictionary<string, object> { { "Server", "replays" } }, null, null);
                return (byte[])link.Call(new List<object> { method, name, replay });
            }
        }

        byte[] Handle(string method, string name, byte[] replay)
        {
            lock (stored)
            {
                if (method == "Store")
                    stored[name] = replay;
                return stored.TryGetValue(name, out replay) ? replay : null;
            }
        }

        /// <summary>
        /// Answers each GET with the replay named by the last part of its path, or 404, and closes
        /// the connection.
        /// </summary>
        void Listen()
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string path = request.Length > 1 ? request[1] : "";
                    byte[] replay = Call("Find", path.Substring(path.LastIndexOf('/') + 1));
                    byte[] head = Encoding.ASCII.GetBytes((replay == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
                        + "\r\nContent-Length: " + (replay == null ? 0 : replay.Length) + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    if (replay != null)
                        stream.Write(replay, 0, replay.Length);
                }
            }
        }

        /// <summary>Answers another process's calls over the link, on the calling thread, until the link ends.</summary>
        public static void ServeLink(Link client, Dictionary<string, object> hello)
        {
            object value;
            while (client.TryReceive(out value))
            {
                var request = (List<object>)value;
                client.Send(Default.Handle((string)request[0], (string)request[1], (byte[])request[2]));
            }
        }
    }
}
