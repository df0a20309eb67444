/*
 * Records a match into in-memory streams and uploads it as one replay file. The constructor writes
 * the version, map type and map asset, then the serialized players, and subscribes to game start
 * and end. Serialize appends each packet received between those two events. At the end, the header
 * gets the winning team and the elapsed seconds, and UploadFile writes the header, then the main
 * stream, and disposes. After the three leading fields, each record is an int32 length followed by
 * that many bytes.
 */
using Assets._Client;
using Assets._Network;
using Assets.game;
using ExitGames.Client.Photon;
using System;
using System.IO;
using UnityEngine;

public class ReplaySerializer : IDisposable
{
    private bool gameStarted;
    private int gameStartedTime;
    private string filename;
    private long matchID;

    private MemoryStream header;
    private BinaryWriter headerWriter;
    private MemoryStream mainStream;
    private BinaryWriter mainWriter;
    private bool gameHasEnded;
    private bool disposed;

    public ReplaySerializer(MapType mapType, string mapAsset, IPlayer[] players)
    {
        header = new MemoryStream();
        headerWriter = new BinaryWriter(header);

        // Starts with a capacity of 2097152 bytes (2 MiB); MemoryStream grows beyond it as needed.
        mainStream = new MemoryStream(2097152);
        mainWriter = new BinaryWriter(mainStream);

        mainWriter.Write(BuildInfo.instance.FullVersion);
        mainWriter.Write((byte)mapType);
        mainWriter.Write(mapAsset);

        Save(ExitGames.Client.Photon.Protocol.Serialize(players));

        GameManager.instance.onGameStartEvent += OnGameStart;
        GameManager.instance.onGameEndEvent += OnGameEnd;
    }

    private void OnGameStart()
    {
        gameStarted = true;
        // Scaled by 1000 and truncated to int so it can be subtracted from
        // ServerTimeInMilliSeconds.
        gameStartedTime = (int)(GameManager.instance.GameStartTime * 1000f);
    }

    private void OnGameEnd(Team team, float timeSinceStart)
    {
        gameHasEnded = true;
        // Read at game end; UploadFile builds the file name from it.
        matchID = NetworkManager.instance.CurrentRoom.matchID;

        headerWriter.Write((byte)team);
        headerWriter.Write(timeSinceStart);
    }

    public void Serialize(PropertiesPacket packet)
    {
        if (gameStarted && !gameHasEnded)
        {
            // Packet times are stored relative to game start. GetAllData also writes that time
            // into the packet and marks it ready, so a later GetAllData() on the same packet
            // returns this value.
            Save(ExitGames.Client.Photon.Protocol.Serialize(packet.GetAllData(NetworkManager.instance.ServerTimeInMilliSeconds - gameStartedTime)));
        }
    }

    private void Save(byte[] buff)
    {
        mainWriter.Write(buff.Length);
        mainWriter.Write(buff);
    }

    /// <summary>
    /// When no end was recorded, writes Team.None with the elapsed seconds, then uploads the header
    /// and the main stream as one file, "replay" and the match id, and releases the streams.
    /// </summary>
    public void UploadFile()
    {        
        if (!gameHasEnded)
        {
            // Manually end game
            OnGameEnd(Team.None, 0.001f * (NetworkManager.instance.ServerTimeInMilliSeconds - gameStartedTime));
        }
        filename = "replay" + matchID;
        using (var file = new MemoryStream())
        {
            CopyStream(header, file);
            CopyStream(mainStream, file);
            Singleton<FileUploader>.instance.UploadFile(file.ToArray(), UpdateManager.DataDir + "_replays/", filename);
        }
        Dispose();
    }

    public static void CopyStream(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        // Rewinds the input before copying but leaves the output position unchanged, so successive
        // copies append one after another.
        input.Position = 0;

        while (true)
        {
            int count = input.Read(buffer, 0, buffer.Length);
            if (count <= 0)
                break;
            output.Write(buffer, 0, count);
        }        
    }

    public void Dispose()
    {
        // Repeated calls do nothing. When GameManager is gone, the early return skips only the
        // unsubscribe, because the streams are already released by then.
        if (disposed)
            return;

        disposed = true;

        if (header != null)
        {
            header.Dispose();
            header = null;
        }

        if (mainStream != null)
        {
            mainStream.Dispose();
            mainStream = null;
        }

        if (GameManager.instance == null)
            return;

        GameManager.instance.onGameStartEvent -= OnGameStart;
        GameManager.instance.onGameEndEvent -= OnGameEnd;
    }
}
