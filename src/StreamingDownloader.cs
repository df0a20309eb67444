/*
 * Downloads over a raw TCP socket. StartDownload connects, sends a GET request with Connection:
 * close, reads the response headers character by character up to the blank line, and parses
 * Content-Length. Reader is then left at the start of the body for the caller to read. Its byte
 * counter lets FileDownloadComplete and AvailableBytes track progress against that length. The
 * constructor starts the download, and blocks while doing so, unless told not to.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// Simple HTTP 1.1 downloader
/// </summary>
public class StreamingDownloader : IDisposable
{
	private uint contentLength;

	private int n;
	private int read;

    private NetworkStream networkStream;
    private Socket client;

    /// <summary>
    /// Counts bytes only through the overridden methods below. The header is read with ReadChar,
    /// which is not overridden here.
    /// </summary>
    public class BinaryReaderWithCounter : BinaryReader
    {
        private long read;
        private Encoding encoding;
        public BinaryReaderWithCounter(Stream input) : base(input)
        {
            encoding = Encoding.UTF8;
        }

        public BinaryReaderWithCounter(Stream input, Encoding encoding) : base(input, encoding)
        {
            this.encoding = encoding;
        }
        public long Read { get { return read; } }
        public override byte ReadByte()
        {
            ++read;
            return base.ReadByte();
        }
        public override float ReadSingle()
        {
            read += 4;
            return base.ReadSingle();
        }
        public override byte[] ReadBytes(int count)
        {
            read += count;
            return base.ReadBytes(count);
        }
        
        public override string ReadString()
        {
            var str = base.ReadString();
            // Adds the encoded length of the string, not the length prefix that
            // BinaryReader.ReadString reads first.
            read += encoding.GetBytes(str).Length;
            return str;
        }

        public override int ReadInt32()
        {
            read += 4;
            return base.ReadInt32();
        }
    }

    private string host = "serwer.com";
    private string uri = "/path/file.ext";

    private AutoResetEvent autoEvent = new AutoResetEvent(false);
    
    public StreamingDownloader(string host, string uri, bool startDownload = true)
    {
        UnityEngine.Debug.Log(uri);
        this.host = host;
        this.uri = uri;
        if (startDownload)
            StartDownload();
    }

	public BinaryReaderWithCounter Reader { get; private set; }

    public void StartDownload()
    {
        // A second call on an already connected instance does nothing.
        if (this.client != null)
        {
            return;
        }
        string request = "GET " + uri.Replace(" ", "%20") + " HTTP/1.1\r\n" +
		        "Host: " + host + "\r\n" +
		        "User-Agent: undefined\r\n" +
		        "Connection: close\r\n" +
		        "\r\n";

        this.client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        EndPoint remoteEP;
        IPAddress address;
        // Port 80, unless the host ends with ":port". A host name resolves to the first DNS address.
        int colon = host.LastIndexOf(':');
        int port = 80;
        string name = colon > 0 && int.TryParse(host.Substring(colon + 1), out port) ? host.Substring(0, colon) : host;
        // Resets the port to 80 when no port was split off, because a failed int.TryParse sets
        // port to 0. For "host:abc" the whole string stays the name and the port is 80, while
        // "host:8080" gives host on port 8080.
        if (name == host)
            port = 80;
        if (!IPAddress.TryParse(name, out address))
        {
            address = Dns.GetHostAddresses(name)[0];
        }
        remoteEP = new IPEndPoint(address, port);

        SocketAsyncEventArgs cargs = new SocketAsyncEventArgs()
        {
            RemoteEndPoint = remoteEP,
        };
        cargs.Completed += SocketEventArgOnCompleted;

        //Connect to remote host
        if (this.client.ConnectAsync(cargs))
        {
            autoEvent.WaitOne();
        }
        SocketError errorCode = cargs.SocketError;
        if (errorCode != SocketError.Success)
        {
            throw new SocketException((int)errorCode);
        }
        this.client.ReceiveBufferSize = 1024;
        this.networkStream = new NetworkStream(this.client);
        // Later reads fail with an IOException if no data arrives within 1000 ms.
        this.networkStream.ReadTimeout = 1000;
        byte[] requestData = Encoding.UTF8.GetBytes(request);
        this.networkStream.Write(requestData, 0, requestData.Length);
        this.Reader = new BinaryReaderWithCounter(this.networkStream, Encoding.UTF8);

        var result = string.Empty;
        string str;
        do
        {
            str = string.Empty;
            char ch = '\0';
            // Collects one header line up to '\r'; the next read drops the '\n'. An empty line
            // ends the loop and leaves Reader at the first body byte.
            while (true)
            {
                ch = this.Reader.ReadChar();
                if (ch == '\r')
                {
                    break;
                }
                str += ch;
            }
            ch = this.Reader.ReadChar();
            result += str + "\r\n";
        }
        while (str.Length > 0);

        UnityEngine.Debug.Log(result);
        // The match is case-sensitive and expects exactly one whitespace after the colon. With no
        // match, the empty value makes uint.Parse throw.
        var contentLengthMatch = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.Multiline);
        this.contentLength = uint.Parse(contentLengthMatch.Match(result).Value);

    }

    private void SocketEventArgOnCompleted(object sender, SocketAsyncEventArgs socketAsyncEventArgs)
    {
        autoEvent.Set();
    }

    public bool FileDownloadComplete
    {
        // True once the counted body bytes equal Content-Length.
        get { return (this.Reader != null ? this.Reader.Read : this.n) == this.contentLength; }
    }

    public long AvailableBytes
    {
        // Body bytes still to read, not bytes already buffered. Needs Reader, which StartDownload
        // creates.
        get { return this.contentLength - Reader.Read; }
    }

    public void Dispose()
    {
        if (client != null)
            client.Close();
    }
    
}
