// The stand-in server program: the servers that several copies of the program share on this
// machine (Photon's room server, the matchmaking server, the game backend, the replay server's
// store), the same stand-in classes a copy otherwise holds in its own process. It listens on
// 127.0.0.1:PORT for the copies started with PROGRAM_SERVERS=127.0.0.1:PORT; each connection's
// first frame names the server it talks to. Run: dotnet run --project stubs/Servers -- PORT
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon.Loopback;
using ServerLink;

namespace Servers
{
    public static class Program
    {
        static readonly Dictionary<string, Action<Link, Dictionary<string, object>>> servers = new Dictionary<string, Action<Link, Dictionary<string, object>>>
        {
            { "photon", RoomServer.ServeLink },
            { "matchmaking", Matchmaking.MatchmakingServer.ServeLink },
            { "backend", GameServer.BackendServer.ServeLink },
            { "replays", Replays.ReplayServer.ServeLink },
        };

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Servers PORT");
                return 2;
            }
            // The program is the servers: it holds them here, whatever PROGRAM_SERVERS says.
            Environment.SetEnvironmentVariable("PROGRAM_SERVERS", null);
            Stopwatch clock = Stopwatch.StartNew();
            RoomServer.Clock = () => (int)clock.ElapsedMilliseconds;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Servers listening on 127.0.0.1:" + port);
            while (true)
            {
                Link link = new Link(listener.AcceptTcpClient());
                Thread thread = new Thread(() => Serve(link)) { IsBackground = true };
                thread.Start();
            }
        }

        static void Serve(Link link)
        {
            object value;
            Dictionary<string, object> hello;
            Action<Link, Dictionary<string, object>> server;
            if (!link.TryReceive(out value) || (hello = value as Dictionary<string, object>) == null
                || !servers.TryGetValue(hello["Server"] as string ?? string.Empty, out server))
            {
                link.Close();
                return;
            }
            try
            {
                server(link, hello);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(hello["Server"] + ": " + e);
            }
            link.Close();
        }
    }
}
