// Stand-in for the game's web server on 127.0.0.1: the version file, the asset bundles made from Resources/, the route
// table, and the answers of WebHandlers to the HTTP requests (read in the form layout of LightMessageEncoder.PackMessageWWWForm).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using GameMessages;
using LightNet;
using UnityEngine;

namespace GameServer
{
    public class WebServer
    {
        /// <summary>Where the request log goes, one line a request.</summary>
        public static TextWriter Log = Console.Out;
        public const string Version = "1.0.0";
        public const int BundleVersionCode = 1;

        readonly HttpListener m_Listener = new HttpListener();
        readonly Dictionary<ushort, MethodInfo> m_Handlers = new Dictionary<ushort, MethodInfo>();
        readonly Dictionary<string, byte[]> m_Bundles = new Dictionary<string, byte[]>();
        readonly AssetBundleDescList m_BundleList = new AssetBundleDescList();
        public readonly WebHandlers Handlers;
        public readonly int Port;

        WebServer(int port)
        {
            Port = port;
            Handlers = new WebHandlers();
            // A handler is a method of WebHandlers whose first parameter is a request class.
            foreach (MethodInfo m in typeof(WebHandlers).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                ushort id;
                ParameterInfo[] p = m.GetParameters();
                if (p.Length > 0 && LightMessageRegister.MessageType2ID.TryGetValue(p[0].ParameterType, out id)) m_Handlers[id] = m;
            }
            string res = UnityEngine.Resources.Root, tables = Path.Combine(res, "Tables");
            string[] all = Directory.Exists(res) ? Directory.GetFiles(res, "*", SearchOption.AllDirectories) : new string[0];
            AddBundle("tables", tables, all.Where(f => f.StartsWith(tables + Path.DirectorySeparatorChar)));
            AddBundle("resources", res, all.Where(f => !f.StartsWith(tables + Path.DirectorySeparatorChar)));
        }

        /// <summary>Starts serving on http://127.0.0.1:port/ in the background.</summary>
        public static WebServer Start(int port)
        {
            WebServer s = new WebServer(port);
            s.m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            s.m_Listener.Start();
            new Thread(s.Run) { IsBackground = true, Name = "WebServer" }.Start();
            return s;
        }

        public void Stop() { m_Listener.Close(); }

        void Run()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = m_Listener.GetContext(); }
                catch (Exception) { return; }
                try { Serve(ctx); }
                catch (Exception e) { Log.WriteLine("error: " + e.Message); ctx.Response.Abort(); }
            }
        }

        // A bundle is a zip of the files under root, named by their path there.
        void AddBundle(string name, string root, IEnumerable<string> files)
        {
            if (!files.Any()) return;
            MemoryStream m = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
                foreach (string f in files.OrderBy(f => f, StringComparer.Ordinal))
                {
                    ZipArchiveEntry e = zip.CreateEntry(Path.GetRelativePath(root, f).Replace('\\', '/'));
                    e.LastWriteTime = File.GetLastWriteTime(f);
                    using (Stream s = e.Open()) s.Write(File.ReadAllBytes(f));
                }
            byte[] b = m.ToArray();
            m_Bundles[name] = b;
            m_BundleList.bundles = m_BundleList.bundles.Append(new AssetBundleDesc { name = name, hash = Convert.ToHexString(MD5.HashData(b)).ToLowerInvariant(), size = b.Length }).ToArray();
        }

        void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath, root = "http://" + ctx.Request.Url.Authority, note = "";
            byte[] body;
            int status = 200;
            ushort id;
            if (path == "/route")
                body = Encoding.UTF8.GetBytes(RouteXml(root));
            else if (path == "/AssetBundles/bundles")
                body = Encoding.UTF8.GetBytes(JsonUtility.ToJson(m_BundleList));
            else if (path.StartsWith("/AssetBundles/") && m_Bundles.TryGetValue(path.Substring(14), out body)) { }
            else if (path.StartsWith("/msg/") && ushort.TryParse(path.Substring(5), out id))
                body = Encoding.UTF8.GetBytes(Answer(id, ctx, out note));
            else if (path == "/ipinfo")
                body = Encoding.UTF8.GetBytes(IpInfo(ctx.Request.QueryString["ip"]));
            else if (path.EndsWith(".xml") && path.IndexOf('/', 1) < 0)
                body = Encoding.UTF8.GetBytes("<versionInfo><version>" + Version + "</version><bundleVersionCode>" + BundleVersionCode +
                    "</bundleVersionCode><updateURL></updateURL><assetBundlesURL>" + root + "/AssetBundles/bundles</assetBundlesURL></versionInfo>");
            else { status = 404; body = Encoding.UTF8.GetBytes("not found"); }
            lock (Log) Log.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + ctx.Request.HttpMethod + " " + path + " " + status + " " + body.Length + note);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        // The IP region service: addresses of this machine and the local network are in the region that the
        // GAME_REGION setting names (country id, region id of the RegionMap table); other addresses are unknown.
        static string IpInfo(string ip)
        {
            IPAddress a;
            string[] region = (Environment.GetEnvironmentVariable("GAME_REGION") ?? "CN,110000").Split(',');
            bool local = IPAddress.TryParse(ip ?? "", out a) && (IPAddress.IsLoopback(a) || a.ToString().StartsWith("10.") || a.ToString().StartsWith("192.168."));
            if (!local) return JsonUtility.ToJson(new RegionInfoResponse { code = 1 });
            return JsonUtility.ToJson(new RegionInfoResponse { code = 0, data = new RegionInfo { country_id = region[0], region_id = region[1] } });
        }

        // The route table: every HTTP request id with its URL; the root's URL is the default.
        string RouteXml(string root)
        {
            StringBuilder sb = new StringBuilder("<route name=\"" + root + "/msg/0\">\n");
            foreach (KeyValuePair<ushort, Type> p in LightMessageRegister.MessageID2Type.OrderBy(p => p.Key))
                if (IsHttpRequest(p.Value)) sb.AppendFormat("  <url name=\"{0}/msg/{1}\"><id>{1}</id></url>\n", root, p.Key);
            return sb.Append("</route>\n").ToString();
        }

        static bool IsHttpRequest(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HttpRequestBase<>)) return true;
            return false;
        }

        string Answer(ushort id, HttpListenerContext ctx, out string note)
        {
            Type type;
            MethodInfo m;
            HttpResponseBase resp;
            if (!LightMessageRegister.MessageID2Type.TryGetValue(id, out type) || !m_Handlers.TryGetValue(id, out m))
            {
                note = " " + (type != null ? type.Name : id.ToString()) + ": no handler";
                return JsonUtility.ToJson(new HttpResponseBase { errorCode = 1, errorMsg = "no handler for " + id });
            }
            string form = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            object req = null;
            lock (Handlers)
            {
                try
                {
                    req = Decode(type, HttpUtility.ParseQueryString(form));
                    resp = Handlers.Call(m, req, ctx.Request.RemoteEndPoint.Address.ToString());
                }
                catch (Exception e) { resp = new HttpResponseBase { errorCode = 1, errorMsg = (e.InnerException ?? e).Message }; }
            }
            note = " " + type.Name + (req != null ? Handlers.Describe(req) : "") + " -> " + resp.errorCode + (resp.errorCode != 0 ? " " + resp.errorMsg : "");
            return JsonUtility.ToJson(resp);
        }

        // Fills a request's fields by name: strings as sent, numbers and bools in invariant culture, enums by name,
        // arrays and objects from JSON. Field initializers don't run (they read the client's login state).
        static object Decode(Type type, NameValueCollection form)
        {
            object req = RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in LightMessageRegister.GetFieldInfoList(type))
            {
                string v = form[f.Name];
                Type t = f.FieldType;
                if (v == null) continue;
                if (t == typeof(string)) f.SetValue(req, v);
                else if (t.IsEnum) f.SetValue(req, Enum.Parse(t, v));
                else if (typeof(IConvertible).IsAssignableFrom(t)) f.SetValue(req, Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture));
                else if (v != "") f.SetValue(req, JsonUtility.FromJson(v, t));
            }
            return req;
        }
    }
}
