// The Cyvovik enterprise cloud's paths (client: Browser.ApiMedium.CyvovikEnterpriseApi). Replies
// are {code, message, data} with code "2000" for success and 40100 when not logged in. The login
// checks the app's key and md5(secret); every other path checks the access token and the request
// signature; passwords arrive RSA-encrypted with the app's public key and are decrypted here with
// its private key (both in data.json).
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ApiServer
{
    public static class CyvovikRoutes
    {
        private static Reply Ok(object data) => Reply.Raw(new { code = "2000", message = "成功", data });
        private static Reply Err(string code, string message) => Reply.Raw(new { code, message, data = (object)null });

        public static void Register(StandInServer s)
        {
            var r = s.Routes;
            r["/v2/public/oauth2/login"] = q =>
            {
                var app = s.Row("cyvovikApps", "appKey", q["client_id"]);
                if (q["grant_type"] != "client_credentials" || app == null || StandInServer.Md5((string)app["secret"]) != q["client_secret"])
                    return Err("40001", "appKey或secret错误");
                var token = StandInServer.NewId("QXY");
                s.Table("cyvovikTokens")[token] = new JObject { ["appKey"] = app["appKey"] };
                return Ok(new JObject { ["access_token"] = token, ["expires_in"] = 7200 });
            };
            r["/v2/public/org/createInfo"] = Signed(s, (q, app) => Ok(new JObject { ["aggOrgId"] = CreateOrg(s, q) }));
            r["/v2/public/org/create"] = Signed(s, (q, app) => Ok(new JObject { ["aggOrgId"] = CreateOrg(s, q) }));
            r["/v2/public/login/ext/cutCookie"] = Signed(s, (q, app) =>
                s.Table("aggOrgs").ContainsKey(q["aggOrgId"] ?? "") ? Ok(new JObject { ["tpass"] = StandInServer.NewId("TPASS") }) : Err("4004", "企业不存在"));
            r["/v2/public/login/app/checkAppCache"] = Signed(s, (q, app) =>
            {
                var acc = CheckAccount(s, app, q["nsrsbh"], q["sjhm"], q["gryhmm"]);
                return acc == null ? Err("4003", "办税员账号或密码错误") : Ok(new JObject { ["hasCache"] = s.Table("cyvovikCookies").ContainsKey(q["nsrsbh"] + "|" + q["sjhm"]) });
            });
            r["/v2/public/login/ext/etaxcookie"] = Signed(s, (q, app) =>
                CheckAccount(s, app, q["nsrsbh"], q["sjhm"], q["gryhmm"]) == null ? Err("4003", "办税员账号或密码错误") : CookieOrSms(s, q["nsrsbh"], q["sjhm"]));
            r["/v2/public/agent/login/etaxCookie"] = Signed(s, (q, app) =>
                CheckAccount(s, app, q["nsrsbh"], q["sjhm"], q["gryhmm"]) == null ? Err("4003", "代理机构办税员账号或密码错误") : CookieOrSms(s, q["targetNsrsbh"], q["sjhm"]));
            r["/v2/public/login/ext/etaxpushsms"] = Signed(s, (q, app) => PushSms(s, q, q["nsrsbh"]));
            r["/v2/public/agent/login/etaxpushsms"] = Signed(s, (q, app) => PushSms(s, q, null));
        }

        /// <summary>
        /// Checks the access token and the signature base64(md5(POST_md5(body)_date_token_secret))
        /// </summary>
        private static Func<Request, Reply> Signed(StandInServer s, Func<Request, JObject, Reply> handler) => q =>
        {
            var token = q.Headers["access_token"];
            if (string.IsNullOrEmpty(token) || !s.Table("cyvovikTokens").TryGetValue(token, out var t))
                return Err("40100", "未登录或登录已过期");
            var app = s.Row("cyvovikApps", "appKey", (string)t["appKey"]);
            var sign = Convert.ToBase64String(Encoding.UTF8.GetBytes(StandInServer.Md5("POST_" + StandInServer.Md5(q.BodyText) + "_" + q.Headers["req_date"] + "_" + token + "_" + app["secret"])));
            if (q.Headers["req_sign"] != "API-SV1:" + app["appKey"] + ":" + sign)
                return Err("40003", "签名错误");
            return handler(q, app);
        };

        private static string CreateOrg(StandInServer s, Request q)
        {
            var existing = s.Table("aggOrgs").FirstOrDefault(o => (string)o.Value["nsrsbh"] == q["nsrsbh"]).Key;
            if (existing != null) return existing;
            var id = StandInServer.NewId("AGG");
            s.Table("aggOrgs")[id] = (JObject)q.Body.DeepClone();
            return id;
        }

        /// <summary>
        /// The tax-office account whose password the RSA cipher text holds, or null
        /// </summary>
        private static JObject CheckAccount(StandInServer s, JObject app, string nsrsbh, string sjhm, string cipher)
        {
            var acc = s.TaxAccount(nsrsbh, sjhm);
            if (acc == null || string.IsNullOrEmpty(cipher)) return null;
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString((string)app["privateKeyXml"]);
                    var pwd = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipher), false));
                    return pwd == (string)acc["password"] ? acc : null;
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// The cached e-tax cookie, or an SMS sent to the phone and a task waiting for its code
        /// </summary>
        private static Reply CookieOrSms(StandInServer s, string nsrsbh, string sjhm)
        {
            if (s.Table("cyvovikCookies").TryGetValue(nsrsbh + "|" + sjhm, out var c))
                return Ok(new JObject { ["cookie"] = c["cookie"], ["fromCache"] = true });
            s.SendSms(sjhm);
            var taskId = StandInServer.NewId("SMSTASK");
            s.Table("cyvovikTasks")[taskId] = new JObject { ["nsrsbh"] = nsrsbh, ["sjhm"] = sjhm };
            return Ok(new JObject { ["taskId"] = taskId, ["needSms"] = true });
        }

        private static Reply PushSms(StandInServer s, Request q, string nsrsbh)
        {
            if (!s.Table("cyvovikTasks").TryGetValue(q["taskId"] ?? "", out var task) || (nsrsbh != null && (string)task["nsrsbh"] != nsrsbh))
                return Err("4004", "任务不存在");
            if (s.LatestSms((string)task["sjhm"]) != q["smsCode"])
                return Err("4005", "短信验证码错误");
            var cookie = StandInServer.NewCookie((string)task["nsrsbh"]);
            s.Table("cyvovikCookies")[task["nsrsbh"] + "|" + task["sjhm"]] = new JObject { ["cookie"] = cookie };
            s.Table("cyvovikTasks").TryRemove(q["taskId"], out _);
            return Ok(new JObject { ["cookie"] = cookie });
        }
    }
}
