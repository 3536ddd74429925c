// The open platform's paths (client: Browser.OpenApi.OpenApiManager). Replies are
// {success, message, data}. One-key login checks the tax-office account and keeps a shared cookie
// per taxpayer and phone; quick login asks for an SMS code when there is no shared cookie.
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace ApiServer
{
    public static class OpenRoutes
    {
        public static void Register(StandInServer s)
        {
            var r = s.Routes;
            r["/open/api/config/findAllByAppId"] = q =>
            {
                var configs = s.Data["openAppConfigs"]?[q["appId"] ?? ""];
                return configs == null ? Reply.Fail(404, "4040013", "应用不存在") : Reply.Ok(configs);
            };
            r["/open/api/dzswj/cookie/save"] = q =>
            {
                if (string.IsNullOrEmpty(q["uniqueNo"])) return Reply.Fail(400, "4000002", "唯一号不能为空");
                int.TryParse(q["days"], out var days);
                s.Table("openCookies")[q["uniqueNo"]] = new JObject
                {
                    ["uniqueNo"] = q["uniqueNo"], ["cookies"] = q["cookies"], ["areaCode"] = q["areaCode"], ["xhzt"] = q["xhzt"],
                    ["expireTime"] = DateTime.Now.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss")
                };
                return Reply.Ok(true);
            };
            r["/open/api/dzswj/cookie/find"] = q =>
                s.Table("openCookies").TryGetValue(q["uniqueNo"] ?? "", out var c) && DateTime.Parse((string)c["expireTime"]) > DateTime.Now
                    ? Reply.Ok(c) : Reply.Fail(404, "4040003", "没有该唯一号的cookie");
            r["/open/api/sms/checkLogin"] = q => CspRoutes.SmsCheck(s, q, d => Reply.Ok(d));
            r["/open/api/sms/getVcode"] = q => CspRoutes.SmsCode(s, q, d => Reply.Ok(d));
            r["/open/api/login/onekeyCertLogin"] = q =>
            {
                var acc = s.TaxAccount(q["nsrsbh"], q["mobile"]);
                if (acc == null || (string)acc["password"] != q["password"]) return Reply.Fail(401, "4001003", "办税员账号或服务密码错误");
                var key = q["nsrsbh"] + "|" + q["mobile"];
                var reused = q["reloginflag"] != "Y" && s.Table("shareCookies").ContainsKey(key);
                var share = reused ? s.Table("shareCookies")[key] : (s.Table("shareCookies")[key] = new JObject { ["cookies"] = StandInServer.NewCookie(q["nsrsbh"]), ["time"] = StandInServer.Now() });
                var data = new JObject { ["reqid"] = q["reqid"], ["cookies"] = share["cookies"], ["reused"] = reused };
                if (q["get_jump_url"] == "Y") data["jump_url"] = "/etax/jump?type=" + q["jump_url_type"] + "&nsrsbh=" + (string.IsNullOrEmpty(q["qhnsrsbh"]) ? q["nsrsbh"] : q["qhnsrsbh"]);
                return Reply.Ok(data);
            };
            r["/open/api/login/deleteShareCookie"] = q =>
                s.Table("shareCookies").TryRemove(q["nsrsbh"] + "|" + q["mobile"], out _) ? Reply.Ok(true) : Reply.Fail(404, "4040014", "没有缓存的cookie");
            r["/open/api/login/tryQuickLogin"] = q =>
            {
                var acc = s.TaxAccount(q["nsrsbh"], q["mobile"]);
                if (acc == null || (string)acc["password"] != q["password"]) return Reply.Fail(401, "4001003", "办税员账号或服务密码错误");
                if (s.Table("shareCookies").TryGetValue(q["nsrsbh"] + "|" + q["mobile"], out var share))
                    return Reply.Ok(new JObject { ["needSms"] = false, ["cookies"] = share["cookies"] });
                s.SendSms(q["mobile"]);
                return Reply.Ok(new JObject { ["needSms"] = true }, "已发送短信验证码");
            };
            r["/open/api/login/quickLogin"] = q =>
            {
                var acc = s.TaxAccount(q["nsrsbh"], q["mobile"]);
                if (acc == null || (string)acc["password"] != q["password"]) return Reply.Fail(401, "4001003", "办税员账号或服务密码错误");
                if (string.IsNullOrEmpty(q["sms_code"]) || s.LatestSms(q["mobile"]) != q["sms_code"]) return Reply.Fail(400, "4000005", "短信验证码错误");
                var share = s.Table("shareCookies")[q["nsrsbh"] + "|" + q["mobile"]] = new JObject { ["cookies"] = StandInServer.NewCookie(q["nsrsbh"]), ["time"] = StandInServer.Now() };
                return Reply.Ok(new JObject { ["cookies"] = share["cookies"] });
            };
        }
    }
}
