// Stand-in for UnityEngine.WWW, WWWForm, AssetBundle and Caching (Unity engine): a request for
// http://HOST/PATH is answered by the stand-in server of that host when there is one (Servers),
// else, or when that server has no answer, from the folder WebRoot/HOST/PATH (WebRoot is the
// environment variable PROGRAM_WEB_ROOT, by default data/web beside Program.sln), so no request
// leaves the machine. The answer is there from the frame after the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly int requestFrame;
        readonly byte[] data;
        readonly string failure;
        AssetBundle bundle;

        public WWW(string url) : this(url, (byte[])null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        WWW(string url, byte[] postData, WWWForm form)
        {
            this.url = url;
            requestFrame = Time.frameCount;
            Uri uri;
            Func<string, WWWForm, byte[]> server;
            string file = LocalPath(url);
            if (file == null)
                failure = "Couldn't resolve host";
            else if (Uri.TryCreate(url, UriKind.Absolute, out uri) && Servers.TryGetValue(uri.Host, out server))
                data = server(Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'), form);
            if (file != null && data == null && File.Exists(file))
                data = File.ReadAllBytes(file);
            if (file != null && data == null)
                failure = "404 Not Found";
        }

        /// <summary>
        /// The stand-in servers answering for a host in place of the web root: each gets the path
        /// and the form posted (null for a plain request) and returns the answer, null for none (the
        /// web root's file then answers).
        /// </summary>
        public static readonly Dictionary<string, Func<string, WWWForm, byte[]>> Servers = new Dictionary<string, Func<string, WWWForm, byte[]>>
        {
            { Reports.ReportsServer.Host, Reports.ReportsServer.Default.Answer },
            { Replays.ReplayServer.Host, Replays.ReplayServer.Default.Answer },
        };

        public string url { get; private set; }
        public bool isDone { get { return Time.frameCount > requestFrame; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? failure : null; } }
        public string text { get { return isDone && data != null ? Encoding.UTF8.GetString(data) : ""; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && data != null)
                    bundle = new AssetBundle { name = Path.GetFileName(new Uri(url).AbsolutePath) };
                return bundle;
            }
        }

        public void Dispose()
        {
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var www = new WWW(url);
            if (www.failure == null)
                Caching.versions[url] = version;
            return www;
        }

        public static string WebRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("PROGRAM_WEB_ROOT");
                if (!string.IsNullOrEmpty(root))
                    return root;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        if (File.Exists(Path.Combine(dir.FullName, "Program.sln")))
                            return Path.Combine(dir.FullName, "data", "web");
                    }
                }
                return Path.Combine("data", "web");
            }
        }

        static string LocalPath(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || string.IsNullOrEmpty(uri.Host))
                return null;
            string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            return Path.Combine(WebRoot, uri.Host, path);
        }
    }

    public class WWWForm
    {
        readonly MemoryStream body = new MemoryStream();

        public byte[] data { get { return body.ToArray(); } }

        /// <summary>The fields as posted, for the stand-in servers: text fields as UTF-8.</summary>
        public readonly Dictionary<string, byte[]> fields = new Dictionary<string, byte[]>();

        public void AddField(string fieldName, string value)
        {
            fields[fieldName] = Encoding.UTF8.GetBytes(value ?? "");
            Append(fieldName + "=" + Uri.EscapeDataString(value ?? ""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            fields[fieldName] = contents;
            Append(fieldName + "=");
            body.Write(contents, 0, contents.Length);
        }

        void Append(string s)
        {
            if (body.Length > 0)
                body.WriteByte((byte)'&');
            byte[] b = Encoding.UTF8.GetBytes(s);
            body.Write(b, 0, b.Length);
        }
    }

    /// <summary>A downloaded bundle hands out the objects the program registered under their names.</summary>
    public class AssetBundle : Object
    {
        public Object Load(string name)
        {
            return Engine.LoadResource(name);
        }

        public Object Load(string name, Type type)
        {
            Object o = Engine.LoadResource(name);
            return type.IsInstanceOfType(o) ? o : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            destroyed = true;
        }
    }

    public static class Caching
    {
        internal static readonly Dictionary<string, int> versions = new Dictionary<string, int>();

        public static bool enabled { get { return true; } set { } }

        public static bool CleanCache()
        {
            versions.Clear();
            return true;
        }

        public static bool IsVersionCached(string url, int version)
        {
            int v;
            return versions.TryGetValue(url, out v) && v == version;
        }
    }
}
