/// <summary>
/// Progress of a download: not yet started, under way, or finished.
/// </summary>
public enum DownloadState
{
    NotStarted,
    Started,
    Finished
}
