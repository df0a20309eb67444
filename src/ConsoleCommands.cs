using System.IO;
using UnityEngine;

/// <summary>
/// Console commands that belong to no single manager: bug and log reports, and the camera path
/// recorder.
/// </summary>
public static class ConsoleCommands
{
    private const string LogFileName = "output_log.txt";
    private const string LastLogFileName = "output_log_last.txt";

    /// <summary>
    /// The words after the command name form the report title.
    /// </summary>
    public static object ReportBug(params string[] args)
    {
        string title = args != null && args.Length > 1 ? string.Join(" ", args, 1, args.Length - 1) : "Bug report";
        ReportSender.SendReport(title, "Reported from the debug console", ReadLog(LogFileName));
        return "Bug report sent: " + title;
    }

    public static object ReportLog(params string[] args)
    {
        ReportSender.SendReport("Log report", "Current log", ReadLog(LogFileName));
        return "Log sent";
    }

    public static object ReportLastLog(params string[] args)
    {
        ReportSender.SendReport("Last log report", "Log of the previous run", ReadLog(LastLogFileName));
        return "Last log sent";
    }

    /// <summary>
    /// Turns path recording on the main camera on or off.
    /// </summary>
    public static object CameraRecordController(params string[] args)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            return "No main camera";
        }
        CameraPathCapture capture = cam.GetComponent<CameraPathCapture>();
        if (capture != null)
        {
            Object.Destroy(capture);
            return "Camera recording off";
        }
        cam.gameObject.AddComponent<CameraPathCapture>();
        return "Camera recording on";
    }

    /// <summary>
    /// A missing log file gives an empty text.
    /// </summary>
    private static string ReadLog(string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }
}
