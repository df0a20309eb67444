/*
 * Text is UTF-8 encoded and sent through the byte path. Each upload is a coroutine that posts a
 * form with dir as a field and the bytes as a file, then passes the request to the callback even
 * after an error.
 */
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Posts a file (text, or bytes) to the data server, under dir/fileName.
/// </summary>
public class FileUploader : Singleton<FileUploader>
{
    public void UploadFileFromString(string text, string dir, string fileName, FileDownloader.OnFileDownload onUploaded = null)
    {
        UploadFile(Encoding.UTF8.GetBytes(text), dir, fileName, onUploaded);
    }

    public void UploadFile(byte[] file, string dir, string fileName, FileDownloader.OnFileDownload onUploaded = null)
    {
        StartCoroutine(Upload(file, dir, fileName, onUploaded));
    }

    IEnumerator Upload(byte[] file, string dir, string fileName, FileDownloader.OnFileDownload onUploaded)
    {
        var form = new WWWForm();
        form.AddField("dir", dir);
        form.AddBinaryData("file", file, fileName);
        // This is plain concatenation: no separator is inserted between the base URL, dir and
        // fileName.
        string url = UpdateManager.baseDataUrl + dir + fileName;
        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
            Debug.LogError("Upload of " + url + " failed: " + www.error);
        if (onUploaded != null)
            onUploaded(url, www);
    }
}
