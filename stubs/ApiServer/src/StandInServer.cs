// A stand-in for the product's back-end servers, which can't be had here: the CSP middle platform
// and the Obnelix cloud (Browser.SapApi), the YC server (Browser.YCApi), the open platform
// (Browser.OpenApi), the two enterprise APIs of Browser.ApiMedium (Cyvovik, Jimeng), and the
// invoice-deduction platform and the China E-Port (Browser.Services).
// One small HttpListener server on 127.0.0.1 that does the real work over its own data: the user
// table, organisations, customers, code tables and permission rows come from data.json; logins,
// cookies, logs, tasks and SMS messages are kept in memory while it runs.
// To serve more paths, add a Routes/*.cs file with a Register(StandInServer) method and list it in
// Start(): each route is one entry in the route table (path -> handler).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ApiServer
{
    /// <summary>
    /// One request as a handler sees it
    /// </summary>
    public class Request
    {
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public NameValueCollection Headers;
        public byte[] BodyBytes;
        public string ContentType;
        public string BodyText => Encoding.UTF8.GetString(BodyBytes);

        private JObject body;
        /// <summary>
        /// The JSON body (an empty object when there is none or it isn't JSON)
        /// </summary>
        public JObject Body
        {
            get
            {
                if (body == null)
                {
                    try { body = JObject.Parse(BodyText); } catch { body = new JObject(); }
                }
                return body;
            }
        }

        /// <summary>
        /// A value from the query string or, failing that, the JSON body
        /// </summary>
        public string this[string name] => Query[name] ?? Body[name]?.ToString();
    }

    /// <summary>
    /// One reply: a status and a JSON body
    /// </summary>
    public class Reply
    {
        public int Status = 200;
        public object Body;

        /// <summary>CSP style success: the data itself</summary>
        public static Reply Raw(object data) => new Reply { Body = data };
        /// <summary>Envelope style success (Obnelix, YC, Open)</summary>
        public static Reply Ok(object data, string message = "ok") => new Reply { Body = new { success = true, message, data, errCode = "" } };
        /// <summary>A refusal (every server): an HTTP error status with errCode and message</summary>
        public static Reply Fail(int status, string errCode, string message) => new Reply { Status = status, Body = new { success = false, errCode, message } };
    }

    public class StandInServer
    {
        /// <summary>
        /// The route table: path -> handler
        /// </summary>
        public readonly Dictionary<string, Func<Request, Reply>> Routes = new Dictionary<string, Func<Request, Reply>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The data file's content (users, organizations, customers, code tables, permissions ...)
        /// </summary>
        public readonly JObject Data;

        /// <summary>
        /// What the server keeps while it runs: named tables of rows by key
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, JObject>> tables = new ConcurrentDictionary<string, ConcurrentDictionary<string, JObject>>();

        private HttpListener listener;
        public int Port { get; private set; }

        /// <summary>
        /// Where each request's line goes (the console; null for none)
        /// </summary>
        public Action<string> Log = Console.WriteLine;

        public StandInServer(string dataFile)
        {
            Data = JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
            CspRoutes.Register(this);
            ObnelixRoutes.Register(this);
            YcRoutes.Register(this);
            OpenRoutes.Register(this);
            CyvovikRoutes.Register(this);
            JimengRoutes.Register(this);
            FpdkgxRoutes.Register(this);
            ChinaPortRoutes.Register(this);
        }

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "ApiServer" }.Start();
        }

        public void Stop()
        {
            try { listener?.Stop(); listener?.Close(); } catch { }
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            Reply reply;
            var path = ctx.Request.Url.AbsolutePath;
            try
            {
                byte[] bytes;
                using (var ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    bytes = ms.ToArray();
                }
                var req = new Request
                {
                    Method = ctx.Request.HttpMethod,
                    Path = path,
                    Query = System.Web.HttpUtility.ParseQueryString(ctx.Request.Url.Query, Encoding.UTF8),
                    Headers = ctx.Request.Headers,
                    BodyBytes = bytes,
                    ContentType = ctx.Request.ContentType ?? ""
                };
                reply = Routes.TryGetValue(path, out var handler) ? handler(req) : Reply.Fail(404, "4040000", "没有这个接口：" + path);
            }
            catch (Exception ex)
            {
                reply = Reply.Fail(500, "5000000", "服务端异常：" + ex.Message);
            }
            Log?.Invoke($"{DateTime.Now:HH:mm:ss} {ctx.Request.HttpMethod} {path} -> {reply.Status}");
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply.Body));
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch { }
        }

        #region Helpers for the route files

        /// <summary>
        /// A table of what the server keeps (cookies, logs, tasks, tokens ...)
        /// </summary>
        public ConcurrentDictionary<string, JObject> Table(string name) => tables.GetOrAdd(name, _ => new ConcurrentDictionary<string, JObject>());

        /// <summary>
        /// Rows of a list in the data file
        /// </summary>
        public IEnumerable<JObject> Rows(string name) => (Data[name] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>();

        public JObject Row(string name, string field, string value) => value == null ? null : Rows(name).FirstOrDefault(r => (string)r[field] == value);

        /// <summary>
        /// The user a token was issued to (tokens of the CSP and YC logins), or null
        /// </summary>
        public JObject UserOf(Request req)
        {
            var token = req.Headers["token"];
            return !string.IsNullOrEmpty(token) && Table("tokens").TryGetValue(token, out var t) ? Row("users", "userId", (string)t["userId"]) : null;
        }

        public static Reply TokenInvalid() => Reply.Fail(401, "4010003", "token无效，请重新登录");

        public static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 16);

        public static string Md5(string s)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s ?? "")).Select(b => b.ToString("x2")));
            }
        }

        public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// Stores log items (from any server) and returns how many were stored
        /// </summary>
        public int StoreLogs(string server, JToken items)
        {
            int n = 0;
            foreach (var item in (items as JArray) ?? new JArray())
            {
                var row = (JObject)item.DeepClone();
                row["server"] = server;
                Table("logs")[NewId("LOG")] = row;
                n++;
            }
            return n;
        }

        /// <summary>
        /// A tax-office login account (the data file's taxAccounts) by tax number and phone or name
        /// </summary>
        public JObject TaxAccount(string nsrsbh, string mobileOrName) =>
            Rows("taxAccounts").FirstOrDefault(a => (string)a["nsrsbh"] == nsrsbh && ((string)a["mobile"] == mobileOrName || (string)a["name"] == mobileOrName));

        /// <summary>
        /// "Sends" an SMS code to a phone: it lands in the phone's inbox, where a later lookup finds it
        /// </summary>
        public string SendSms(string phone)
        {
            var code = new Random(Guid.NewGuid().GetHashCode()).Next(100000, 999999).ToString();
            Table("sms")[NewId("SMS")] = new JObject { ["phone"] = phone, ["code"] = code, ["time"] = Now() };
            return code;
        }

        /// <summary>
        /// The latest SMS code a phone received at or after a time (yyyy-MM-dd HH:mm:ss), or null
        /// </summary>
        public string LatestSms(string phone, string since = null)
        {
            DateTime.TryParse(since, out var from);
            return Table("sms").Values.Where(m => (string)m["phone"] == phone && DateTime.Parse((string)m["time"]) >= from)
                .OrderBy(m => DateTime.Parse((string)m["time"])).LastOrDefault()?["code"]?.ToString();
        }

        /// <summary>
        /// A new e-tax session cookie for a taxpayer
        /// </summary>
        public static string NewCookie(string nsrsbh) => "DZSWJ_TGC=" + Guid.NewGuid().ToString("N") + "; nsrsbh=" + nsrsbh;

        #endregion
    }
}
