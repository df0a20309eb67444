/*
 * Uploads a bug report as a web form from a short-lived GameObject. SendReport creates the object
 * and starts the Send coroutine, which encodes an optional screenshot as JPG and the log as UTF-8,
 * then adds title, description, optional canvas points and a build version with the match id when
 * in a room. It waits for the response, logs the outcome and then destroys the GameObject whether
 * the upload succeeded or failed.
 */
using System.Text;
using System.Collections;
using UnityEngine;
using Galmetec.Json;

public class ReportSender: MonoBehaviour
{
	public static void SendReport(string title, string description, string logFileText, Texture2D texture = null, string canvasLines = null)
	{
		GameObject sendReportGO = new GameObject("Report sender");
		ReportSender report = sendReportGO.AddComponent<ReportSender>();

		report.StartSendReport(title, description, logFileText, texture, canvasLines);
	}

	/// <summary>
	/// The coroutine runs on this component, so it lives only as long as this GameObject.
	/// </summary>
	public void StartSendReport(string title, string description, string logFileText, Texture2D texture = null, string canvasLines = null)
	{
		StartCoroutine(Send(title, description, logFileText, texture, canvasLines));
	}

	private IEnumerator Send(string title, string description, string logFileText, Texture2D texture, string canvasLines)
	{
		byte[] image_bytes = null;
		if(texture!=null)
			image_bytes = texture.EncodeToJPG();

		UTF8Encoding encoding = new UTF8Encoding();
		byte[] log_bytes = encoding.GetBytes(logFileText);

		Debug.Log("Send: " + title);

		WWWForm form = new WWWForm();
		form.AddField("uuid", "unity_editor");
		form.AddField("proj_id", LegalityCheck.PROJECT_PC_ID);
		form.AddField("title", title);
		form.AddField("description", description);
		if(canvasLines != null)
			form.AddField("points", canvasLines);
		// A failed version lookup, e.g. a missing singleton, only logs a warning; the report is
		// still sent without a version field.
		try
		{
			form.AddField("version", Singleton<BuildInfo>.instance.FullVersion + (Singleton<NetworkManager>.instance.photonInstance != null 
			                                                                      && Singleton<NetworkManager>.instance.CurrentRoom != null?
			                                                                      " matchId: " + Singleton<NetworkManager>.instance.CurrentRoom.matchID: string.Empty));
		}catch(System.Exception e)
		{
			Debug.LogWarning(e);
		}
		if(image_bytes != null)
			form.AddBinaryData("file_screen", image_bytes);
		form.AddBinaryData("file_log", log_bytes);

		string url = "http://reports.example/api/issue/add";
		WWW www = new WWW(url, form);
		yield return www;
		// Counts as sent only with no error and a non-empty body; any other case is logged as a
		// failure.
		if(string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
		{
			Debug.Log("Bug sending result: " + www.text);
			Hashtable result = (Hashtable)JsonSerializer.Decode(www.text);
			if(result != null)
			{
				bool success = (bool) result["result"];
			}
		}else
		{
			Debug.Log("Bug sending failed: " + www.error);
		}

		Destroy(this.gameObject);
	}
}
