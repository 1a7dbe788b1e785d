// Stand-in for the engine's UnityEngine.Networking.UnityWebRequest with its buffer download and raw upload handlers: real HTTP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : WWW.Decode(m_Data); } }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler { internal byte[] m_Data; }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        public string url;
        public string method;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public bool useHttpContinue = true;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        // Only a failed transfer sets error; an HTTP status is left in responseCode.
        public AsyncOperation Send()
        {
            AsyncOperation op = new AsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url);
                    req.Headers.ExpectContinue = useHttpContinue;
                    if (uploadHandler != null) req.Content = new ByteArrayContent(uploadHandler.m_Data);
                    foreach (KeyValuePair<string, string> h in m_Headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage resp = await WWW.s_Client.SendAsync(req))
                    {
                        responseCode = (long)resp.StatusCode;
                        byte[] b = await resp.Content.ReadAsByteArrayAsync();
                        if (downloadHandler != null) downloadHandler.m_Data = b;
                    }
                }
                catch (Exception e) { error = e.InnerException != null ? e.InnerException.Message : e.Message; }
                // Progress stays 0 until the transfer ends and then jumps to 1, unlike Unity,
                // which reports progress during the transfer.
                op.m_Progress = 1f;
                op.m_Done = true;
            });
            return op;
        }

        /// <summary>
        /// The body is empty, so a request already sent keeps running after Dispose, while Unity's
        /// Dispose releases the request's resources.
        /// </summary>
        public void Dispose() { }
    }
}
