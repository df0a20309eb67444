/*
 * Reads a replay from a streamed download through the base class's Reader. A fixed header comes
 * first (winner team, game length, version, map type, map asset), then length-prefixed blocks in
 * Photon's serialization format. The first block holds the players array, which is read during
 * construction; GetNewPropertiesPacket then returns each later block as a PropertiesPacket until
 * no bytes remain.
 */
using System;
using Assets._Client;
using ExitGames.Client.Photon;
using Assets._Network;
using Debug = UnityEngine.Debug;

public class ReplayDeSerializer : StreamingDownloader
{
    /// <summary>
    /// The read order has to match how the replay was written; a null players block disposes the
    /// downloader and throws.
    /// </summary>
    private ReplayDeSerializer(string host, string uri, bool startDownload = true)
        : base(host, uri, startDownload)
    {
        WinnerTeam = (Team)Reader.ReadByte();
        GameLength = Reader.ReadSingle();
        FullVersion = Reader.ReadString();

        MapType = (MapType)Reader.ReadByte();
        MapAsset = Reader.ReadString();

        Players = (IPlayer[])Protocol.Deserialize(Load());
        if (Players == null)
        {
            Dispose();
            throw new Exception("Wrong replay format");
        }

        Debug.Log("Replay version " + FullVersion);
        Debug.Log("Winner team " + WinnerTeam);
        // Example: a length of 754 seconds prints 12:34; only the minutes and seconds components
        // are shown.
        var replayTime = TimeSpan.FromSeconds(GameLength);
        Debug.Log("Replay time " + string.Format("{0:D2}:{1:D2}", replayTime.Minutes, replayTime.Seconds));
    }

    public IPlayer[] Players { get; private set; }
    public MapType MapType { get; private set; }
    public string MapAsset { get; private set; }
    public int StartGameTime { get; private set; }
    public float GameLength { get; private set; }
    public Team WinnerTeam { get; private set; }
    public string FullVersion { get; private set; }

    /// <summary>
    /// Production builds use region as the host with matchID appended to the path; other stages use
    /// a fixed host, and a null or empty matchID adds nothing to the path.
    /// </summary>
    public static ReplayDeSerializer GetReplayDeSerializer(string region, string matchID)
    {
        if (Singleton<BuildInfo>.instance.stage == Stage.PRODUCTION)
        {// LIVE BUILD
            var host = region;

            var requestPath = "/replays/replay";
            return new ReplayDeSerializer(host, requestPath + matchID);
        }
        else
        {// DEV and TEST BUILDS, - replays from dev
            var host = "replaydata.example";

            var requestPath = "/moba/gameData/_replays/replay";
            return new ReplayDeSerializer(host, requestPath + (string.IsNullOrEmpty(matchID) ? string.Empty : matchID));
        }
    }

    private byte[] lastReadBytes;
    private int lastReadBytesCount;

    /// <summary>
    /// Reads an Int32 length, then up to that many bytes in chunks of at most 81920. Example: a
    /// length of 200000 reads 81920, 81920 and 38160. A read returning no bytes ends the loop, so a
    /// stream that stops early yields fewer bytes than the stated length.
    /// </summary>
    private byte[] Load()
    {
        var size = Reader.ReadInt32();
        if (size < 0)
            throw new Exception("Wrong replay format");

        using (var buffer = new System.IO.MemoryStream())
        {
            while (buffer.Length < size)
            {
                var chunk = Reader.ReadBytes((int)Math.Min(size - buffer.Length, 81920L));
                if (chunk.Length == 0)
                    break;
                buffer.Write(chunk, 0, chunk.Length);
            }
            return buffer.ToArray();
        }
    }


    public PropertiesPacket LastPropertiesPacket { get; private set; }

    /// <summary>
    /// Returns null once no bytes remain, leaving LastPropertiesPacket unchanged. A block that does
    /// not deserialize to a Hashtable is passed to PropertiesPacket as null.
    /// </summary>
    public PropertiesPacket GetNewPropertiesPacket()
    {
        if (AvailableBytes <= 0)
            return null;

        LastPropertiesPacket = new PropertiesPacket(Protocol.Deserialize(Load()) as Hashtable);

        return LastPropertiesPacket;
    }
}
