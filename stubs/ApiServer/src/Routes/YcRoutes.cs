// The YC server's paths (client: Browser.YCApi.YCApiUtil). Replies are {success, message, data};
// the login takes the md5 of the password and issues a token that every other path needs.
using Newtonsoft.Json.Linq;
using System.Linq;

namespace ApiServer
{
    public static class YcRoutes
    {
        public static void Register(StandInServer s)
        {
            var r = s.Routes;
            var auth = (System.Func<System.Func<Request, JObject, Reply>, System.Func<Request, Reply>>)(h => CspRoutes.Auth(s, h));
            r["/yc/api/auth/login"] = q =>
            {
                var user = s.Row("users", "loginName", q["loginName"]);
                return user == null || StandInServer.Md5((string)user["password"]) != q["password"]
                    ? Reply.Fail(401, "4001001", "用户名或密码错误") : Reply.Ok(CspRoutes.IssueToken(s, user));
            };
            r["/yc/api/log/insert"] = auth((q, u) => Reply.Ok(s.StoreLogs("yc", q.Body["logItem"])));
            r["/yc/api/account/get"] = auth((q, u) =>
            {
                var user = s.Row("users", "userId", q["id"]);
                return user == null ? Reply.Fail(404, "4040001", "用户不存在")
                    : Reply.Ok(new JObject { ["id"] = user["userId"], ["loginName"] = user["loginName"], ["userName"] = user["userFullName"], ["orgId"] = user["zjZjxxId"] });
            });
            r["/yc/api/org/get"] = auth((q, u) =>
            {
                var org = s.Row("organizations", "zjZjxxId", q["id"]);
                return org == null ? Reply.Fail(404, "4040011", "机构不存在") : Reply.Ok(org);
            });
            r["/yc/api/employee/get"] = auth((q, u) =>
            {
                var user = s.Row("users", "userId", q["id"]);
                return user == null || (string)user["zjZjxxId"] != q["orgId"] ? Reply.Fail(404, "4040012", "该机构没有这个员工")
                    : Reply.Ok(new JObject { ["id"] = user["userId"], ["name"] = user["userFullName"], ["orgId"] = user["zjZjxxId"], ["mobile"] = user["mobile"] });
            });
            r["/yc/api/org/list"] = auth((q, u) =>
            {
                var user = s.Row("users", "userId", q["userId"]);
                return user == null ? Reply.Fail(404, "4040001", "用户不存在")
                    : Reply.Ok(new JArray(s.Rows("organizations").Where(o => (string)o["zjZjxxId"] == (string)user["zjZjxxId"])
                        .Select(o => new JObject { ["id"] = o["zjZjxxId"], ["orgName"] = o["jgmc"], ["areaCode"] = o["areaCode"] })));
            });
            r["/yc/api/qyz/list"] = auth((q, u) => Reply.Ok(CspRoutes.QyzList(s, q, u)));
            r["/yc/api/customer/byUser"] = auth((q, u) =>
            {
                var list = ObnelixRoutes.CustomersOfUser(s, q["userId"]);
                return list == null ? Reply.Fail(404, "4040001", "用户不存在") : Reply.Ok(new JArray(list));
            });
            r["/yc/api/customer/updateQdptbz"] = auth((q, u) =>
            {
                var kh = s.Row("customers", "khKhxxId", q["khxxId"]);
                if (kh == null) return Reply.Fail(404, "4040007", "客户不存在");
                kh["isQdptyh"] = q["flag"];
                return Reply.Ok(true);
            });
            r["/yc/api/cszs/apiLog/save"] = auth((q, u) => Reply.Ok(CspRoutes.SaveApiLog(s, q)));
            r["/yc/api/dsfzh/save"] = auth((q, u) =>
            {
                var kh = s.Row("customers", "khKhxxId", q["khKhxxId"]);
                if (kh == null) return Reply.Fail(404, "4040007", "客户不存在");
                if (!(kh["cspKhDsfXtzhList"] is JArray list)) kh["cspKhDsfXtzhList"] = list = new JArray();
                var zh = (JObject)q.Body["xtzh"].DeepClone();
                zh["khKhxxId"] = kh["khKhxxId"];
                zh["areaCode"] = q["areaCode"];
                list.Where(z => (string)z["xtlx"] == (string)zh["xtlx"]).ToList().ForEach(z => z.Remove());
                list.Add(zh);
                return Reply.Ok(true);
            });
        }
    }
}
