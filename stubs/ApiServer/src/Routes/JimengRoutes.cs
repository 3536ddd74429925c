// The Jimeng gateway's paths (client: Browser.ApiMedium.JimengEnterpriseApi). Replies are
// {code, message, result} with code "1000" for success. The gateway account (zh, pwd) comes from
// data.json; a login sends an SMS to the tax-office phone, the code received opens a session,
// and later calls (no-SMS login, going to the e-tax site) use that session.
using Newtonsoft.Json.Linq;
using System;

namespace ApiServer
{
    public static class JimengRoutes
    {
        private static Reply Ok(object result, string message = "成功") => Reply.Raw(new { code = "1000", message, result });
        private static Reply Err(string code, string message) => Reply.Raw(new { code, message, msg = message });

        public static void Register(StandInServer s)
        {
            var r = s.Routes;
            r["/sq/add_sq_nsrsbh"] = Account(s, true, q =>
            {
                var key = q["zh"] + "|" + q["nsrsbh"];
                if (s.Table("jimengSq").ContainsKey(key)) return Err("2003", "该纳税人识别号已添加速签");
                s.Table("jimengSq")[key] = new JObject { ["time"] = StandInServer.Now() };
                return Ok(true);
            });
            r["/sq/check_sq_nsrsbh"] = Account(s, true, q => Ok(new JObject { ["exists"] = s.Table("jimengSq").ContainsKey(q["zh"] + "|" + q["nsrsbh"]) }));
            r["/login/sms_send"] = Account(s, false, q => SendSms(s, q, q["nsrsbh"], q["nsrsbh"]));
            r["/login/sms_recv"] = Account(s, false, q => RecvSms(s, q, q["nsrsbh"]));
            r["/login/daili_login_sendsms"] = Account(s, false, q => SendSms(s, q, q["main_nsrsbh"], q["login_nsrsbh"]));
            r["/login/daili_login_recvsms"] = Account(s, false, q => RecvSms(s, q, q["login_nsrsbh"]));
            r["/login/no_sms_login"] = Account(s, false, q =>
            {
                var acc = s.TaxAccount(q["nsrsbh"], q["username"]) ?? s.TaxAccount(q["nsrsbh"], q["sjhm"]);
                if (acc == null || (string)acc["password"] != q["password"]) return Err("2002", "办税员账号或密码错误");
                return s.Table("jimengSessions").TryGetValue(Key(q, q["nsrsbh"]), out var session) ? Ok(session) : Err("3001", "需要短信验证");
            });
            r["/login/goto_etax"] = Account(s, false, q =>
            {
                if (!s.Table("jimengSessions").TryGetValue(Key(q, q["nsrsbh"]), out var session)) return Err("3002", "未登录");
                var result = new JObject { ["url"] = "/etax/home?nsrsbh=" + q["nsrsbh"] + "&cklx=" + q["cklx"], ["cookies"] = session["cookies"] };
                if (q["localStorageFlag"] == "Y") result["localStorage"] = "{\"nsrsbh\":\"" + q["nsrsbh"] + "\"}";
                return Ok(result);
            });
        }

        /// <summary>
        /// Checks the gateway account: zh, and with checkPwd its password too
        /// </summary>
        private static Func<Request, Reply> Account(StandInServer s, bool checkPwd, Func<Request, Reply> handler) => q =>
        {
            var acc = s.Row("jimengAccounts", "zh", q["zh"]);
            return acc == null || (checkPwd && (string)acc["pwd"] != q["pwd"]) ? Err("2001", "平台账号或密码错误") : handler(q);
        };

        private static string Key(Request q, string nsrsbh) => q["zh"] + "|" + nsrsbh + "|" + q["username"];

        private static Reply SendSms(StandInServer s, Request q, string accountNsrsbh, string loginNsrsbh)
        {
            var acc = s.TaxAccount(accountNsrsbh, q["username"]) ?? s.TaxAccount(accountNsrsbh, q["sjhm"]);
            if (acc == null || (string)acc["password"] != q["password"]) return Err("2002", "办税员账号或密码错误");
            s.SendSms((string)acc["mobile"]);
            s.Table("jimengPending")[Key(q, loginNsrsbh)] = new JObject { ["sjhm"] = acc["mobile"] };
            return Ok(new JObject { ["sent"] = true }, "短信已发送");
        }

        private static Reply RecvSms(StandInServer s, Request q, string loginNsrsbh)
        {
            if (!s.Table("jimengPending").TryGetValue(Key(q, loginNsrsbh), out var pending)) return Err("3003", "请先发送短信");
            if (s.LatestSms((string)pending["sjhm"]) != q["smsCode"]) return Err("3004", "短信验证码错误");
            var session = s.Table("jimengSessions")[Key(q, loginNsrsbh)] = new JObject { ["cookies"] = StandInServer.NewCookie(loginNsrsbh) };
            s.Table("jimengPending").TryRemove(Key(q, loginNsrsbh), out _);
            return Ok(session);
        }
    }
}
