/*
 * Each call runs a coroutine on this singleton that waits for a WWW request and passes the
 * finished request, failed or not, to the callback.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads a file, retrying a failed download, and hands the result to the caller.
/// </summary>
public class FileDownloader : Singleton<FileDownloader>
{
    public delegate void OnFileDownload(string url, WWW www);

    public void DownloadFile(string url, OnFileDownload onDownload, int retries)
    {
        StartCoroutine(Download(url, onDownload, retries));
    }

    IEnumerator Download(string url, OnFileDownload onDownload, int retries)
    {
        WWW www = new WWW(url);
        yield return www;

        // Example: retries 2 on a failing URL makes three requests; only the third reaches the
        // callback, with its error still set.
        if (www.error != null && retries > 0)
        {
            Debug.LogWarning("Download of " + url + " failed: " + www.error + ", retries left " + retries);
            StartCoroutine(Download(url, onDownload, retries - 1));
            yield break;
        }

        if (onDownload != null)
            onDownload(url, www);
    }
}
