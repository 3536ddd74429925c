// The CSP middle platform's paths (client: Browser.SapApi.SapAPI). Success replies carry the data
// itself; a refusal is an HTTP error status with {errCode, message}; every path but the login and
// the log count needs the token that the login issued.
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;
using System.Web;

namespace ApiServer
{
    public static class CspRoutes
    {
        public static void Register(StandInServer s)
        {
            var r = s.Routes;
            r["/api/foundation/account/authByCiphertext"] = q => Login(s, q);
            r["/api/log/count"] = q => Reply.Raw(new { total = s.Table("logs").Values.Count(l => q["logType"] == null || (string)l["logType"] == q["logType"]) });
            r["/api/log/insert"] = Auth(s, (q, u) =>
            {
                var log = HttpUtility.ParseQueryString(q.BodyText, Encoding.UTF8)["log"];
                return log == null ? Reply.Fail(400, "4000001", "缺少日志") : Reply.Raw(s.StoreLogs("csp", JObject.Parse(log)["logItem"]));
            });
            r["/api/foundation/zjxx/findByUserId"] = Auth(s, (q, u) =>
            {
                var user = s.Row("users", "userId", q["userId"]);
                return user == null ? Reply.Fail(404, "4040001", "用户不存在") : Reply.Raw(s.Row("organizations", "zjZjxxId", (string)user["zjZjxxId"]));
            });
            r["/api/customer/qyz/list"] = Auth(s, (q, u) => Reply.Raw(QyzList(s, q, u)));
            r["/api/foundation/code/findByCode"] = Auth(s, (q, u) =>
            {
                var table = s.Data["codeTables"]?[q["code"] ?? ""];
                return table == null ? Reply.Fail(404, "4040002", "代码不存在：" + q["code"]) : Reply.Raw(table);
            });

            // 权限
            r["/api/permission/checkOrgIdentifyingCode"] = Auth(s, (q, u) => Reply.Raw(OrgHas(s, q["zjZjxxId"], q["permissionValue"]) && AreaHas(s, q["funcDm"], q["proviceCode"])));
            r["/api/permission/queryAreaFunc"] = Auth(s, (q, u) => Reply.Raw(AreaHas(s, q["funcDm"], q["proviceCode"])));
            r["/api/permission/checkOrg"] = Auth(s, (q, u) => Reply.Raw(OrgHas(s, q["zjZjxxId"], q["permissionValue"])));
            r["/api/permission/checkKh"] = Auth(s, (q, u) => Reply.Raw(s.Rows("khPermissions").Any(p => (string)p["khKhxxId"] == q["khKhxxId"] && (string)p["permission"] == q["permissionValue"])));

            // 电子税务局cookie
            r["/api/dzswj/cookie/save"] = Auth(s, (q, u) =>
            {
                if (string.IsNullOrEmpty(q["uniqueNo"])) return Reply.Fail(400, "4000002", "唯一号不能为空");
                var row = (JObject)q.Body.DeepClone();
                row["saveTime"] = StandInServer.Now();
                s.Table("cspCookies")[q["uniqueNo"]] = row;
                return Reply.Raw(true);
            });
            r["/api/dzswj/cookie/find"] = Auth(s, (q, u) => s.Table("cspCookies").TryGetValue(q["uniqueNo"] ?? "", out var c) ? Reply.Raw(c) : Reply.Fail(404, "4040003", "没有该唯一号的cookie"));

            // 阶段二登录状态缓存
            r["/api/login/status/set"] = Auth(s, (q, u) =>
            {
                s.Table("loginStatus")[q["areaCode"] + "|" + q["uuid"]] = new JObject { ["cookieStr"] = q["cookieStr"], ["localStorageStr"] = q["localStorageStr"], ["time"] = StandInServer.Now() };
                return Reply.Raw(true);
            });
            r["/api/login/status/get"] = Auth(s, (q, u) => s.Table("loginStatus").TryGetValue(q["areaCode"] + "|" + q["uuid"], out var c) ? Reply.Raw(c) : Reply.Fail(404, "4040004", "没有登录状态缓存"));

            // 短信
            r["/api/sms/checkLogin"] = Auth(s, (q, u) => SmsCheck(s, q, Reply.Raw));
            r["/api/sms/getVcode"] = Auth(s, (q, u) => SmsCode(s, q, Reply.Raw));

            // 云手机扫码登录
            r["/api/cloudphone/hasConfig"] = Auth(s, (q, u) => Reply.Raw(CloudPhone(s, q["khKhxxId"]) != null));
            r["/api/cloudphone/hasPermission"] = Auth(s, (q, u) =>
            {
                var cp = CloudPhone(s, q["khKhxxId"]);
                return Reply.Raw(cp != null && (q["type"] != null ? cp["types"].Any(t => (string)t == q["type"]) : cp["xtlx"]?[q["xtlx"] ?? ""] != null));
            });
            r["/api/cloudphone/queryDllx"] = Auth(s, (q, u) =>
            {
                var dllx = CloudPhone(s, q["khKhxxId"])?["xtlx"]?[q["xtlx"] ?? ""];
                return dllx == null ? Reply.Fail(404, "4040005", "客户未配置该系统的登录方式") : Reply.Raw(dllx);
            });
            r["/api/scan/findByAccountNo"] = Auth(s, (q, u) =>
            {
                var acc = ScanAccount(s, q["accountNo"], q["dlfs"]);
                return acc == null ? Reply.Fail(404, "4040006", "没有该账号的扫码登录参数") : Reply.Raw(acc);
            });
            r["/api/scan/updateYzStatus"] = Auth(s, (q, u) =>
            {
                var acc = ScanAccount(s, q["accountNo"], q["dlfs"]);
                if (acc == null) return Reply.Fail(404, "4040006", "没有该账号的扫码登录参数");
                acc["yzStatus"] = q["status"];
                acc["yzResult"] = q["result"];
                return Reply.Raw(true);
            });
            r["/api/scan/updateEwm"] = Auth(s, (q, u) =>
            {
                var acc = ScanAccount(s, q["accountNo"], q["dlfs"]);
                if (acc == null) return Reply.Fail(404, "4040006", "没有该账号的扫码登录参数");
                acc["ewmId"] = q["ewmId"];
                return Reply.Raw(true);
            });
            r["/api/krs/supportOps"] = Auth(s, (q, u) => Reply.Raw(s.Data["krsSupportOps"]?[q["area"] ?? ""] ?? new JArray()));
            r["/api/task/generateLoginScan"] = Auth(s, (q, u) =>
                CloudPhone(s, q["khKhxxId"]) == null ? Reply.Fail(400, "4000003", "客户未配置云手机") : Reply.Raw(NewTask(s, "loginScan", q)));
            r["/api/task/generateTpass"] = Auth(s, (q, u) =>
                s.Row("customers", "khKhxxId", q["khKhxxId"]) == null ? Reply.Fail(404, "4040007", "客户不存在") : Reply.Raw(NewTask(s, "tpass", q)));
            r["/api/task/status"] = Auth(s, (q, u) => s.Table("tasks").TryGetValue(q["taskId"] ?? "", out var t) ? Reply.Raw(t) : Reply.Fail(404, "4040008", "任务不存在"));
            r["/api/task/stop"] = Auth(s, (q, u) =>
            {
                if (!s.Table("tasks").TryGetValue(q["sbTaskId"] ?? "", out var t)) return Reply.Fail(404, "4040008", "任务不存在");
                t["status"] = "3";
                t["statusMc"] = "已停止";
                return Reply.Raw(true);
            });

            // 文件与测试中心日志
            r["/api/file/upload"] = Auth(s, (q, u) => Upload(s, q));
            r["/api/cszs/apiLog/save"] = Auth(s, (q, u) => Reply.Raw(SaveApiLog(s, q)));
        }

        /// <summary>
        /// Wraps a handler that needs the caller's login
        /// </summary>
        public static Func<Request, Reply> Auth(StandInServer s, Func<Request, JObject, Reply> handler) => q =>
        {
            var user = s.UserOf(q);
            return user == null ? StandInServer.TokenInvalid() : handler(q, user);
        };

        private static Reply Login(StandInServer s, Request q)
        {
            var user = s.Row("users", "loginName", q["userName"]);
            var salt = (string)s.Data["salt"];
            // 规则：md5(username + salt + md5(salt + password))
            if (user == null || StandInServer.Md5(q["userName"] + salt + StandInServer.Md5(salt + (string)user["password"])) != q["ciphertext"])
            {
                return Reply.Fail(401, "4001001", "用户名或密码错误");
            }
            return Reply.Raw(IssueToken(s, user));
        }

        /// <summary>
        /// A new token for a user, the login reply's data
        /// </summary>
        public static JObject IssueToken(StandInServer s, JObject user)
        {
            var token = StandInServer.NewId("TK");
            s.Table("tokens")[token] = new JObject { ["userId"] = user["userId"] };
            return new JObject { ["token"] = token, ["mtNo"] = user["mtNo"], ["curuserId"] = user["userId"], ["tmpUserId"] = "T" + user["userId"] };
        }

        /// <summary>
        /// Customers of the caller's organization, filtered and paged (企业组 only when isQyz)
        /// </summary>
        public static JArray QyzList(StandInServer s, Request q, JObject user)
        {
            int.TryParse(q["pageSize"], out var size);
            int.TryParse(q["pageIndex"], out var index);
            var list = s.Rows("customers").Where(c => (string)c["zjZjxxId"] == (string)user["zjZjxxId"]
                && (q["isQyz"] != "True" || (bool?)c["isQyz"] == true)
                && (string.IsNullOrEmpty(q["keyword"]) || ((string)c["khMc"]).Contains(q["keyword"]))
                && (string.IsNullOrEmpty(q["khid"]) || (string)c["khKhxxId"] == q["khid"])
                && (string.IsNullOrEmpty(q["nsrsbh"]) || (string)c["nsrsbh"] == q["nsrsbh"]))
                .Skip(Math.Max(index - 1, 0) * Math.Max(size, 1)).Take(size > 0 ? size : int.MaxValue)
                .Select(c => new JObject { ["khxxId"] = c["khKhxxId"], ["khMc"] = c["khMc"], ["nsrsbh"] = c["nsrsbh"] });
            return new JArray(list);
        }

        private static bool OrgHas(StandInServer s, string zj, string perm) => s.Rows("orgPermissions").Any(p => (string)p["zjZjxxId"] == zj && (string)p["permission"] == perm);

        private static bool AreaHas(StandInServer s, string funcDm, string prov) => s.Rows("areaFuncs").Any(p => (string)p["funcDm"] == funcDm && (string)p["proviceCode"] == prov);

        private static JObject CloudPhone(StandInServer s, string khId) => s.Row("cloudPhones", "khKhxxId", khId);

        private static JObject ScanAccount(StandInServer s, string accountNo, string dlfs) =>
            s.Rows("scanAccounts").FirstOrDefault(a => (string)a["accountNo"] == accountNo && (dlfs == null || (string)a["dlfs"] == dlfs));

        private static string NewTask(StandInServer s, string type, Request q)
        {
            var id = StandInServer.NewId("TASK");
            var task = (JObject)q.Body.DeepClone();
            task["taskId"] = id;
            task["type"] = type;
            task["status"] = "1";
            task["statusMc"] = "执行中";
            task["createTime"] = StandInServer.Now();
            s.Table("tasks")[id] = task;
            return id;
        }

        /// <summary>
        /// Phones set up for SMS login (the data file's smsPhones), optionally of an area
        /// </summary>
        public static Reply SmsCheck(StandInServer s, Request q, Func<object, Reply> ok)
        {
            var phone = s.Rows("smsPhones").FirstOrDefault(p => (string)p["phone"] == q["phone"] && (string.IsNullOrEmpty(q["area"]) || (string)p["area"] == q["area"]));
            return phone == null ? Reply.Fail(404, "4040009", "该手机号未开通短信登录") : ok(new JObject { ["phone"] = phone["phone"], ["canSmsLogin"] = true });
        }

        public static Reply SmsCode(StandInServer s, Request q, Func<object, Reply> ok)
        {
            var code = s.LatestSms(q["phone"], q["searchTime"]);
            return code == null ? Reply.Fail(404, "4040010", "未收到短信") : ok(code);
        }

        /// <summary>
        /// Keeps a test-centre API log and returns its uuid
        /// </summary>
        public static string SaveApiLog(StandInServer s, Request q)
        {
            var id = Guid.NewGuid().ToString("N");
            s.Table("apiLogs")[id] = (JObject)q.Body.DeepClone();
            return id;
        }

        /// <summary>
        /// Keeps the uploaded file (multipart/form-data, one file part)
        /// </summary>
        private static Reply Upload(StandInServer s, Request q)
        {
            var boundary = q.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None).ElementAtOrDefault(1);
            var text = Encoding.GetEncoding("ISO-8859-1").GetString(q.BodyBytes);
            int head = boundary == null ? -1 : text.IndexOf("\r\n\r\n");
            int end = boundary == null ? -1 : text.IndexOf("\r\n--" + boundary, head + 4);
            if (head < 0 || end < 0) return Reply.Fail(400, "4000004", "没有上传文件");
            var fileName = System.Text.RegularExpressions.Regex.Match(text.Substring(0, head), "filename=\"([^\"]*)\"").Groups[1].Value;
            var id = StandInServer.NewId("FILE");
            s.Table("files")[id] = new JObject { ["fileName"] = fileName, ["size"] = end - head - 4 };
            return Reply.Raw(new JObject { ["fileId"] = id, ["fileName"] = fileName, ["size"] = end - head - 4, ["fileUrl"] = "/files/" + id });
        }
    }
}
