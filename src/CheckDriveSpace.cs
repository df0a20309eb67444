using System.IO;
using UnityEngine;

public static class CheckDriveSpace
{
    /// <summary>
    /// Free space of the drive that holds the persistent data folder, in MB.
    /// </summary>
    public static long getPersistentFreeSpaceInMB()
    {
        var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath)));
        return drive.AvailableFreeSpace / (1024 * 1024);
    }
}
