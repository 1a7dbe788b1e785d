/*
 * Singleton MonoBehaviour that uploads a byte array as a multipart/form-data POST and reports the
 * outcome through an HttpAsyncCallback. Upload starts a coroutine and returns the callback at
 * once. The coroutine builds the form fields op, insertOnly and a SHA1 of the data, serializes
 * them together with the file part, and sends the body with sign as the Authorization header. It
 * then parses the JSON reply and counts only code 0 as success. Failures show a lobby message box
 * that is given onFailure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Text;
using System.IO;
using GameMessages;
using System;
using UnityEngine.Networking;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class GameUploadManager : MonoBehaviour
{
	public UIWait		m_Waiting;
	public static GameUploadManager Inst;

	void Awake()
	{
		// A second instance destroys its own GameObject, so the first one stays Inst and survives
		// scene loads.
		if (Inst != null)
		{
			Destroy(gameObject);
			return;
		}
		Inst = this;
		DontDestroyOnLoad(gameObject);
	}

	public HttpAsyncCallback Upload(string url, string sign, byte[] data)
	{
		var cb = new HttpAsyncCallback();
		StartCoroutine(TencentUpload(url, sign, data, cb));
		return cb;
	}

	[Serializable]
	class Response
	{
		public string message;
		/// <summary>
		/// Any code other than 0 counts as failure, so the -1 default keeps a bare new Response
		/// from reading as success.
		/// </summary>
		public int code = -1;
	}
	IEnumerator TencentUpload(string url, string sign, byte[] data, HttpAsyncCallback cb)
	{
		if (string.IsNullOrEmpty(sign))
		{
            ShowError(string.Format(Localization.MsgBoxHttpError, Localization.ErrorNoSign), cb.onFailure);
			yield break;
		}

		UIWait.Show(m_Waiting, true);
		var form = new Dictionary<string, string>();
		form.Add("op", "upload");
		form.Add("insertOnly", "0");
		form.Add("sha", MathUtility.SHA1Encode(data));

		// The boundary is fifteen dashes plus the current tick count in lowercase hex; for
		// example, ticks of 255 give "---------------ff".
		var boundary = "---------------" + DateTime.Now.Ticks.ToString("x");
		var rawData = SerializeMultipartForm(boundary, form, data);

		var www = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(rawData));
		www.useHttpContinue = false;
		www.SetRequestHeader("Authorization", sign);
		// This boundary must be the same string passed to SerializeMultipartForm, or the body
		// parts cannot be split.
		www.SetRequestHeader("Content-Type", "multipart/form-data; boundary="+boundary);
		yield return www.Send();
		UIWait.Hide();

		if (!string.IsNullOrEmpty(www.error))
		{
            ShowError(string.Format(Localization.MsgBoxHttpError, www.error), cb.onFailure);
			Debug.LogWarning(string.Format("TencentUpload:{0}", www.error));
		}
		else
		{
			var json = www.downloadHandler.text;
			var response = ParseJson(json);
			// Unparsable JSON gives null and falls back to the unknown-error text; a parsed reply
			// fails on any code other than 0.
			if (response == null || response.code != 0)
			{
                var errMsg = response != null ? response.message : Localization.ErrorUnknown;
				Debug.LogWarning(string.Format("TencentUpload:{0}", errMsg));
                ShowError(string.Format(Localization.MsgBoxHttpError, errMsg), cb.onFailure);
			}
			else if (cb.onSuccess != null)
			{
				cb.onSuccess();
			}
		}
	}

	void ShowError(string message, Delegates.VoidCallback onFailure)
	{
		// With no current lobby, no box is shown and this method does not invoke onFailure.
		if (UILobby.Current != null)
		{
            UILobby.Current.ShowMessageBoxOK(message, Localization.MsgBoxOK, Localization.MsgBoxTitle, onFailure);
		}
	}

	Response ParseJson(string json)
	{
		try
		{
            return JsonUtility.FromJson(json, typeof(Response)) as Response;
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Writes each form field as its own part, then the file part named fileContent with filename
	/// fileContent.dat, then the closing boundary. Every delimiter starts with CRLF and two dashes,
	/// so the body opens with a CRLF.
	/// </summary>
	static byte[] SerializeMultipartForm(string boundary, Dictionary<string, string> data, byte[] fileData)
	{
		
		MemoryStream rawData = new MemoryStream();
		byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
		byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

		StringBuilder sb = new StringBuilder();
		foreach (var key in data.Keys)
		{
			sb.Append("\r\n--" + boundary + "\r\n");
			sb.Append("Content-Disposition: form-data; name=\"" + key + "\"\r\n\r\n");
			sb.Append(data[key].ToString());
		}

		byte[] formData = System.Text.Encoding.GetEncoding("utf-8").GetBytes(sb.ToString());

		rawData.Write(formData, 0, formData.Length);

		rawData.Write(boundarybytes, 0, boundarybytes.Length);

		string fileHeader =
			string.Format("Content-Disposition: form-data; name=\"fileContent\"; filename=\"{0}\"\r\nContent-Type: application/octet-stream\r\n\r\n", "fileContent.dat");
		byte[] fileHeaderBytes = Encoding.UTF8.GetBytes(fileHeader);
		rawData.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);

		rawData.Write(fileData, 0, fileData.Length);

		rawData.Write(trailer, 0, trailer.Length);

		rawData.Position = 0;
		byte[] returnBytes = new byte[rawData.Length];
		rawData.Read(returnBytes, 0, returnBytes.Length);
		rawData.Close();
		return returnBytes;
	}
}
