// The invoice-deduction platform's paths (clients: Browser.Services' FpdkgxService and
// CyrerioInvoiceDownloader). Replies are {success, message, data, errCode}. The login takes the
// taxpayer's number and certificate password (data.json fpdkTaxpayers) and issues a token that
// every other path needs; the invoices (fpdkInvoices) are selected for deduction, then counted,
// and the count is confirmed with the taxpayer's confirmation password, which locks the selection
// until the count is cancelled. The selection and the counts are kept in memory.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiServer
{
    public static class FpdkgxRoutes
    {
        public static void Register(StandInServer s)
        {
            var r = s.Routes;
            r["/fpdkgx/login"] = q =>
            {
                var nsr = s.Row("fpdkTaxpayers", "nsrsbh", q["nsrsbh"]);
                if (nsr == null || string.IsNullOrEmpty(q["mm"]) || (string)nsr["mm"] != q["mm"]) return Reply.Fail(401, "LOGIN_FAIL", "税号或证书口令错误");
                var token = StandInServer.NewId("GX");
                s.Table("fpdkTokens")[token] = new JObject { ["nsrsbh"] = nsr["nsrsbh"] };
                return Reply.Ok(new JObject { ["token"] = token, ["nsrsbh"] = nsr["nsrsbh"], ["nsrmc"] = nsr["nsrmc"], ["nsrlx"] = nsr["nsrlx"], ["skssq"] = nsr["skssq"] });
            };
            r["/fpdkgx/qrgycx"] = Auth(s, (q, nsr) => q["taskType"] != "SBXX" ? Reply.Fail(400, "TASK_TYPE", "不支持的查询类型：" + q["taskType"])
                : Reply.Ok(new JObject { ["nsrsbh"] = nsr["nsrsbh"], ["nsrmc"] = nsr["nsrmc"], ["skssq"] = nsr["skssq"], ["gxjzrq"] = nsr["gxjzrq"], ["sbzt"] = nsr["sbzt"] }));
            r["/fpdkgx/fpcx"] = Auth(s, (q, nsr) =>
            {
                var list = Invoices(s, nsr, true).Where(f => (q["kprqq"] ?? "").CompareTo((string)f["kprq"]) <= 0 && (string.IsNullOrEmpty(q["kprqz"]) || q["kprqz"].CompareTo((string)f["kprq"]) >= 0)
                    && (string.IsNullOrEmpty(q["gxzt"]) || (string)f["gxzt"] == q["gxzt"])).ToList();
                return list.Count == 0 ? Reply.Fail(404, "NO_DATA", "没有符合条件的记录") : Reply.Ok(new JArray(list));
            });
            r["/fpdkgx/gxrz"] = Auth(s, (q, nsr) =>
            {
                if (Tj(s, nsr)["tjzt"].ToString() != "0") return Reply.Fail(409, "YGXTJ", "当期已统计，勾选已锁定");
                if (q["gxzt"] != "0" && q["gxzt"] != "1") return Reply.Fail(400, "PARAM", "勾选状态只能为0或1");
                var keys = (q.Body["invoices"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
                if (keys.Count == 0) return Reply.Fail(400, "PARAM", "没有要勾选的发票");
                var found = keys.Select(k => Invoices(s, nsr, true).FirstOrDefault(f => (string)f["fphm"] == (string)k["fphm"] && (string)f["fpdm"] == ((string)k["fpdm"] ?? ""))).ToList();
                var missing = keys.Where((k, i) => found[i] == null).Select(k => (string)k["fpdm"] + (string)k["fphm"]).ToList();
                if (missing.Count > 0) return Reply.Fail(404, "NO_FP", string.Join(",", missing));
                found.ForEach(f => f["gxzt"] = q["gxzt"]);
                return Reply.Ok(found.Count);
            });
            r["/fpdkgx/dktj/query"] = Auth(s, (q, nsr) =>
            {
                var tj = (JObject)Tj(s, nsr).DeepClone();
                return Reply.Ok(tj["tjzt"].ToString() == "0" ? Count(s, nsr, "0") : tj);
            });
            r["/fpdkgx/dktj/sqtj"] = Auth(s, (q, nsr) =>
            {
                if (Tj(s, nsr)["tjzt"].ToString() != "0") return Reply.Fail(409, "ALREADY_TJ", "当期已统计");
                var tj = Count(s, nsr, "1");
                if ((int)tj["fs"] == 0) return Reply.Fail(409, "NO_TJSJ", "当期没有勾选的发票");
                s.Table("fpdkTj")[(string)nsr["nsrsbh"]] = tj;
                return Reply.Ok(tj);
            });
            r["/fpdkgx/dktj/tjqx"] = Auth(s, (q, nsr) =>
            {
                var tjzt = Tj(s, nsr)["tjzt"].ToString();
                if (tjzt == "0") return Reply.Fail(409, "ALREADY_CX", "当期未统计或已撤销统计");
                if (tjzt == "2") return Reply.Fail(409, "ALREADY_TJ", "当期统计已确认，不能撤销");
                s.Table("fpdkTj").TryRemove((string)nsr["nsrsbh"], out _);
                return Reply.Ok(true);
            });
            r["/fpdkgx/dktj/tjqr"] = Auth(s, (q, nsr) =>
            {
                var tj = Tj(s, nsr);
                if (tj["tjzt"].ToString() == "0") return Reply.Fail(409, "UN_TJSQ", "当期尚未申请统计");
                if (tj["tjzt"].ToString() == "2") return Reply.Fail(409, "ALREADY_TJ", "当期统计已确认");
                if (string.IsNullOrEmpty((string)nsr["qrmm"])) return Reply.Fail(403, "NO_SET_PWD", "未设置勾选统计确认密码");
                if ((string)nsr["qrmm"] != q["qrmm"]) return Reply.Fail(403, "PWD_ERROR", "勾选统计确认密码错误");
                tj["tjzt"] = "2";
                return Reply.Ok(tj);
            });
            r["/fpdkgx/dpcx"] = Auth(s, (q, nsr) =>
            {
                var fp = Invoices(s, nsr, q.Body["isJx"]?.Type == JTokenType.Boolean && (bool)q.Body["isJx"])
                    .FirstOrDefault(f => (string)f["fphm"] == q["fphm"] && (string.IsNullOrEmpty(q["fpdm"]) || (string)f["fpdm"] == q["fpdm"]));
                return fp == null ? Reply.Fail(404, "NO_DATA", "没有该发票") : Reply.Ok(fp);
            });
            r["/fpdkgx/fpxz"] = Auth(s, (q, nsr) => Reply.Ok(new JArray(Invoices(s, nsr, q.Body["isJx"]?.Type == JTokenType.Boolean && (bool)q.Body["isJx"]))));
        }

        /// <summary>
        /// Wraps a handler that needs the platform login: the taxpayer of the token
        /// </summary>
        private static Func<Request, Reply> Auth(StandInServer s, Func<Request, JObject, Reply> handler) => q =>
        {
            var token = q.Headers["token"];
            var nsr = !string.IsNullOrEmpty(token) && s.Table("fpdkTokens").TryGetValue(token, out var t) ? s.Row("fpdkTaxpayers", "nsrsbh", (string)t["nsrsbh"]) : null;
            return nsr == null ? Reply.Fail(401, "TOKEN_INVALID", "未登录勾选平台或登录已失效") : handler(q, nsr);
        };

        /// <summary>
        /// The taxpayer's invoices: received (the buyer) or issued (the seller)
        /// </summary>
        private static IEnumerable<JObject> Invoices(StandInServer s, JObject nsr, bool isJx) =>
            s.Rows("fpdkInvoices").Where(f => (string)f[isJx ? "gfsbh" : "xfsbh"] == (string)nsr["nsrsbh"]);

        /// <summary>
        /// The count of the current period: tjzt 0 not counted, 1 counted, 2 confirmed
        /// </summary>
        private static JObject Tj(StandInServer s, JObject nsr) =>
            s.Table("fpdkTj").TryGetValue((string)nsr["nsrsbh"], out var tj) ? tj : new JObject { ["tjzt"] = "0" };

        /// <summary>
        /// Counts the selected invoices of the period
        /// </summary>
        private static JObject Count(StandInServer s, JObject nsr, string tjzt)
        {
            var selected = Invoices(s, nsr, true).Where(f => (string)f["gxzt"] == "1").ToList();
            return new JObject { ["skssq"] = nsr["skssq"], ["tjzt"] = tjzt, ["fs"] = selected.Count, ["je"] = selected.Sum(f => (decimal)f["je"]), ["se"] = selected.Sum(f => (decimal)f["se"]) };
        }
    }
}
