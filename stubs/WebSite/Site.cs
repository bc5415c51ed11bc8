// Stand-in for the program's web site, the server named by the setting "mainwebsite" (Miverio.IA.WebApiClient,
// RelationshipDepict login and user panel, RelationshipDepict.Community community, RelationshipDepict.Import cloud templates), which cannot be had
// here. It answers only the paths the program calls, in the shapes the program parses: every API
// call is a POST answered {"result":...,"success":true}; a refusal is a non-2xx status with
// {"success":false,"error":{"code":...,"message":...}}. All it keeps lives in one folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebSite
{
    /// <summary>
    /// The site on an HttpListener. The folder holds site.json (publish permissions, categories,
    /// industries, current version), users/, tokens/, sts/ (storage keys handed out), diagrams/
    /// (what is published, with its glances, likes and uses), templates/ (submitted templates),
    /// objects/ and uploads/ (the storage), and the signing key of the sign-in.
    /// </summary>
    public partial class Site : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object store = new object();
        private readonly Dictionary<string, Func<Call, object>> api;
        private readonly JObject settings;

        /// <summary>Base address without the closing slash, e.g. "http://127.0.0.1:5000".</summary>
        public string Address { get; }

        public string Folder { get; }

        public Site(string address, string folder)
        {
            Address = address.TrimEnd('/');
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            var settingsFile = Path.Combine(Folder, "site.json");
            if (!File.Exists(settingsFile))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site.json"), settingsFile);
            }
            settings = JObject.Parse(File.ReadAllText(settingsFile));
            api = new Dictionary<string, Func<Call, object>>(StringComparer.OrdinalIgnoreCase);
            AddAccountApi();
            AddCommunityApi();
            AddTemplateApi();
        }

        public void Start()
        {
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            try
            {
                if (path.StartsWith("/oss/", StringComparison.OrdinalIgnoreCase))
                {
                    Storage(context, path.Substring("/oss/".Length));
                }
                else if (path.StartsWith("/Id4/", StringComparison.OrdinalIgnoreCase) || path.Equals("/aboutUs", StringComparison.OrdinalIgnoreCase))
                {
                    SignIn(context, path);
                }
                else if (context.Request.HttpMethod == "POST" && api.TryGetValue(path.Trim('/'), out var action))
                {
                    var result = action(new Call(this, context.Request));
                    Json(context.Response, 200, new JObject { ["result"] = result == null ? null : JToken.FromObject(result), ["success"] = true, ["error"] = null });
                }
                else
                {
                    throw new SiteException(404, "NotFound", "没有这个接口：" + path);
                }
            }
            catch (SiteException ex)
            {
                Json(context.Response, ex.Status, new JObject { ["result"] = null, ["success"] = false, ["error"] = new JObject { ["code"] = ex.Code, ["message"] = ex.Message } });
            }
            catch (Exception ex)
            {
                Json(context.Response, 500, new JObject { ["result"] = null, ["success"] = false, ["error"] = new JObject { ["code"] = "InternalError", ["message"] = ex.Message } });
            }
        }

        private static void Json(HttpListenerResponse response, int status, JToken body)
        {
            Send(response, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        #region folder

        private string FileOf(string kind, string id)
        {
            return Path.Combine(Folder, kind, Uri.EscapeDataString(id) + ".json");
        }

        private T Load<T>(string kind, string id) where T : class
        {
            var file = FileOf(kind, id ?? "");
            return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) : null;
        }

        private void Save(string kind, string id, object value)
        {
            var file = FileOf(kind, id);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        private IEnumerable<T> LoadAll<T>(string kind)
        {
            var dir = Path.Combine(Folder, kind);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json").Select(f => JsonConvert.DeserializeObject<T>(File.ReadAllText(f))).ToList() : new List<T>();
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        #endregion

        /// <summary>
        /// One API call: its parameters (query string and form body), its JSON body, and the
        /// signed-in user its bearer token names.
        /// </summary>
        private class Call
        {
            private readonly Site site;
            private readonly NameValueCollection parameters;

            public Call(Site site, HttpListenerRequest request)
            {
                this.site = site;
                string text;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                parameters = HttpUtility.ParseQueryString(request.Url.Query);
                if ((request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
                {
                    parameters.Add(HttpUtility.ParseQueryString(text));
                }
                else if (text.Trim().Length > 0)
                {
                    Body = JToken.Parse(text);
                }
                var authorization = request.Headers["Authorization"] ?? "";
                Token = authorization.StartsWith("Bearer ") ? authorization.Substring("Bearer ".Length).Trim() : null;
            }

            public JToken Body { get; }

            public string Token { get; }

            public string this[string name] => parameters[name];

            /// <summary>The signed-in user, or a 401 refusal.</summary>
            public User User
            {
                get
                {
                    return site.UserOfToken(Token) ?? throw new SiteException(401, "Unauthorized", "未登录或登录已过期");
                }
            }

            /// <summary>The signed-in user, or null when the call carries no valid token.</summary>
            public User UserOrNull => site.UserOfToken(Token);

            public string Text(string name) => (string)Body?[name] ?? parameters[name];
        }

        private class SiteException : Exception
        {
            public SiteException(int status, string code, string message) : base(message)
            {
                Status = status;
                Code = code;
            }

            public int Status { get; }

            public string Code { get; }
        }
    }

    public static class Program
    {
        /// <summary>mono WebSite.exe [address, default http://127.0.0.1:5000] [folder, default site-data]</summary>
        public static void Main(string[] args)
        {
            using (var site = new Site(args.Length > 0 ? args[0] : "http://127.0.0.1:5000", args.Length > 1 ? args[1] : "site-data"))
            {
                site.Start();
                Console.WriteLine("Web site at " + site.Address + ", keeping its data in " + site.Folder + ". Ctrl+C ends it.");
                var end = new System.Threading.ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; end.Set(); };
                end.WaitOne();
            }
        }
    }
}
