// Stand-in plumbing for several copies of the program on one machine: when the environment
// variable PROGRAM_SERVERS names the local address of the stand-in server program (stubs/Servers,
// "127.0.0.1:PORT"), the calls of the servers' stand-ins (Photon's room server, the matchmaking
// server, the game backend) and their answers travel over a loopback TCP connection to that
// program, which holds the same stand-in classes. Unset, nothing here is used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ServerLink
{
    /// <summary>
    /// One connection to the server program: frames of plain values (see Values), each way.
    /// The first frame names the stand-in the connection talks to.
    /// </summary>
    public class Link
    {
        /// <summary>
        /// The address a test gives the program it runs in its own process (in a fresh load of
        /// the assemblies), in place of the setting, which other tests of the process would see.
        /// </summary>
        public static string TestAddress;

        /// <summary>The server program's address, or null when the stand-ins run in this process.</summary>
        public static string Address
        {
            get
            {
                string address = TestAddress ?? Environment.GetEnvironmentVariable("PROGRAM_SERVERS");
                return string.IsNullOrEmpty(address) ? null : address;
            }
        }

        public static bool Enabled
        {
            get { return Address != null; }
        }

        private readonly TcpClient client;
        private readonly Stream stream;
        private readonly object writeLock = new object();
        private readonly object callLock = new object();
        private int closed;

        public Link(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        /// <summary>
        /// Connects to the server program and names the stand-in. With a receiver, a thread of the
        /// link hands it every frame that arrives, then onClosed once the connection ends. Throws
        /// IOException when the server program can't be reached.
        /// </summary>
        public static Link Open(object hello, Action<object> receiver, Action onClosed)
        {
            string address = Address;
            int colon = address.LastIndexOf(':');
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
            }
            catch (SocketException e)
            {
                client.Close();
                throw new IOException("The stand-in servers at " + address + " can't be reached.", e);
            }
            Link link = new Link(client);
            link.Send(hello);
            if (receiver != null)
            {
                link.StartReading(receiver, onClosed);
            }
            return link;
        }

        public void Send(object value)
        {
            byte[] bytes = Values.ToBytes(value);
            lock (writeLock)
            {
                try
                {
                    stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    Close();
                    throw new IOException("The stand-in servers' connection is closed.", e);
                }
            }
        }

        /// <summary>Sends a request and waits for its answer (a link without a receiver thread).</summary>
        public object Call(object request)
        {
            lock (callLock)
            {
                Send(request);
                object answer;
                if (!TryReceive(out answer))
                {
                    throw new IOException("The stand-in servers closed the connection.");
                }
                return answer;
            }
        }

        /// <summary>The next frame; false when the connection has ended.</summary>
        public bool TryReceive(out object value)
        {
            value = null;
            try
            {
                byte[] length = ReadExactly(4);
                byte[] bytes = length == null ? null : ReadExactly(BitConverter.ToInt32(length, 0));
                if (bytes == null)
                {
                    return false;
                }
                value = Values.FromBytes(bytes);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref closed, 1) == 0)
            {
                client.Close();
            }
        }

        internal void StartReading(Action<object> receiver, Action onClosed)
        {
            Thread reader = new Thread(() =>
            {
                object value;
                while (TryReceive(out value))
                {
                    receiver(value);
                }
                Close();
                if (onClosed != null)
                {
                    onClosed();
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }
    }

    /// <summary>
    /// The plain values a frame holds: null, bool, int, long, double, string, byte[], int[],
    /// List&lt;object&gt; and Dictionary&lt;string, object&gt;, each read back as the same type.
    /// </summary>
    public static class Values
    {
        private const byte Null = 0, Bool = 1, Int = 2, Long = 3, Double = 4, String = 5, Bytes = 6, Ints = 7, List = 8, Dict = 9;

        public static byte[] ToBytes(object value)
        {
            MemoryStream memory = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(memory);
            Write(writer, value);
            writer.Flush();
            return memory.ToArray();
        }

        public static object FromBytes(byte[] bytes)
        {
            return Read(new BinaryReader(new MemoryStream(bytes)));
        }

        private static void Write(BinaryWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write(Null);
            }
            else if (value is bool)
            {
                writer.Write(Bool);
                writer.Write((bool)value);
            }
            else if (value is int)
            {
                writer.Write(Int);
                writer.Write((int)value);
            }
            else if (value is long)
            {
                writer.Write(Long);
                writer.Write((long)value);
            }
            else if (value is double)
            {
                writer.Write(Double);
                writer.Write((double)value);
            }
            else if (value is string)
            {
                writer.Write(String);
                writer.Write((string)value);
            }
            else if (value is byte[])
            {
                writer.Write(Bytes);
                writer.Write(((byte[])value).Length);
                writer.Write((byte[])value);
            }
            else if (value is int[])
            {
                writer.Write(Ints);
                writer.Write(((int[])value).Length);
                foreach (int i in (int[])value)
                {
                    writer.Write(i);
                }
            }
            else if (value is List<object>)
            {
                writer.Write(List);
                writer.Write(((List<object>)value).Count);
                foreach (object item in (List<object>)value)
                {
                    Write(writer, item);
                }
            }
            else if (value is Dictionary<string, object>)
            {
                writer.Write(Dict);
                writer.Write(((Dictionary<string, object>)value).Count);
                foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)value)
                {
                    writer.Write(pair.Key);
                    Write(writer, pair.Value);
                }
            }
            else
            {
                throw new ArgumentException("Not a plain value: " + value.GetType());
            }
        }

        private static object Read(BinaryReader reader)
        {
            byte code = reader.ReadByte();
            switch (code)
            {
                case Null: return null;
                case Bool: return reader.ReadBoolean();
                case Int: return reader.ReadInt32();
                case Long: return reader.ReadInt64();
                case Double: return reader.ReadDouble();
                case String: return reader.ReadString();
                case Bytes: return reader.ReadBytes(reader.ReadInt32());
                case Ints:
                {
                    int[] ints = new int[reader.ReadInt32()];
                    for (int i = 0; i < ints.Length; i++)
                    {
                        ints[i] = reader.ReadInt32();
                    }
                    return ints;
                }
                case List:
                {
                    int count = reader.ReadInt32();
                    List<object> list = new List<object>(count);
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(Read(reader));
                    }
                    return list;
                }
                case Dict:
                {
                    int count = reader.ReadInt32();
                    Dictionary<string, object> dict = new Dictionary<string, object>(count);
                    for (int i = 0; i < count; i++)
                    {
                        string key = reader.ReadString();
                        dict[key] = Read(reader);
                    }
                    return dict;
                }
            }
            throw new InvalidDataException("Unknown value code " + code);
        }
    }
}
