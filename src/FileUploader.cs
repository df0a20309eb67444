using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Posts a text file to the data server, under dir/fileName.
/// </summary>
public class FileUploader : Singleton<FileUploader>
{
    public void UploadFileFromString(string text, string dir, string fileName, FileDownloader.OnFileDownload onUploaded = null)
    {
        StartCoroutine(Upload(text, dir, fileName, onUploaded));
    }

    IEnumerator Upload(string text, string dir, string fileName, FileDownloader.OnFileDownload onUploaded)
    {
        var form = new WWWForm();
        form.AddField("dir", dir);
        form.AddBinaryData("file", Encoding.UTF8.GetBytes(text), fileName);
        string url = UpdateManager.baseDataUrl + dir + fileName;
        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
            Debug.LogError("Upload of " + url + " failed: " + www.error);
        if (onUploaded != null)
            onUploaded(url, www);
    }
}
