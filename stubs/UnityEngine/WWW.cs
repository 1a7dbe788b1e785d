// Stand-in for the engine's WWW, WWWForm and AssetBundle: real HTTP (and file://) downloads, bundles as zips of named assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Runs in the background; a coroutine waits on it with `yield return www`.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false });
        readonly string m_Url;
        volatile bool m_Done;
        byte[] m_Bytes;
        string m_Error;
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            Task.Run(() => Load(postData, headers));
        }

        async Task Load(byte[] post, Dictionary<string, string> headers)
        {
            try
            {
                if (m_Url.StartsWith("file://"))
                    m_Bytes = File.ReadAllBytes("/" + m_Url.Substring(7).TrimStart('/'));
                else
                {
                    HttpRequestMessage req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, m_Url);
                    if (post != null)
                    {
                        req.Content = new ByteArrayContent(post);
                        foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
                            if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (HttpResponseMessage resp = await s_Client.SendAsync(req))
                    {
                        m_Bytes = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
            m_Done = true;
        }

        public override bool keepWaiting { get { return !m_Done; } }
        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress only jumps from 0 to 1 when the load ends, unlike Unity, which reports
        /// fractional progress while downloading.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public string text { get { return Decode(bytes); } }
        public AssetBundle assetBundle { get { return m_Bundle ?? (m_Bundle = AssetBundle.Read(bytes)); } }
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8, TextureFormat.RGBA32, false);
                t.LoadImage(bytes);
                return t;
            }
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Dispose aborts a download still in
        /// progress.
        /// </summary>
        public void Dispose() { }

        // The engine caches bundles by hash; here the file or URL is simply read.
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        internal static string Decode(byte[] b) { return new StreamReader(new MemoryStream(b), Encoding.UTF8).ReadToEnd(); }
    }

    // Fields sent as application/x-www-form-urlencoded.
    public class WWWForm
    {
        readonly StringBuilder m_Data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_Data.Length > 0) m_Data.Append('&');
            m_Data.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
        }
        public byte[] data { get { return Encoding.UTF8.GetBytes(m_Data.ToString()); } }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    // A zip of named assets; an asset is found by its path or file name, without extension, in any case.
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_Assets = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        internal static AssetBundle Read(byte[] data)
        {
            try
            {
                AssetBundle b = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data)))
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        MemoryStream m = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(m);
                        string path = e.FullName.Substring(0, e.FullName.Length - Path.GetExtension(e.FullName).Length);
                        b.m_Assets[path] = m.ToArray();
                        b.m_Assets[Path.GetFileName(path)] = m.ToArray();
                    }
                return b;
            }
            catch (InvalidDataException) { return null; }
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            byte[] data;
            if (name == null || !m_Assets.TryGetValue(name, out data)) return null;
            // Any type other than TextAsset comes back as a new empty instance holding none of the
            // entry's bytes, unlike Unity, which loads the stored asset.
            Object o = typeof(T) == typeof(TextAsset) ? new TextAsset(WWW.Decode(data)) : (Object)Activator.CreateInstance(typeof(T), true);
            o.name = Path.GetFileName(name);
            return o as T;
        }

    }
}
