// The Obnelix cloud's paths (client: Browser.SapApi.SapAPI). Replies are {success, message, data};
// the caller logs in at the CSP and sends that token.
using Newtonsoft.Json.Linq;
using System.Linq;

namespace ApiServer
{
    public static class ObnelixRoutes
    {
        public static void Register(StandInServer s)
        {
            var r = s.Routes;
            r["/cszs/customer/queryByUserId"] = CspRoutes.Auth(s, (q, u) =>
            {
                var list = CustomersOfUser(s, q["userId"]);
                if (list == null) return Reply.Fail(404, "4040001", "用户不存在");
                int.TryParse(q["pageSize"], out var size);
                int.TryParse(q["pageIndex"], out var index);
                list = list.Where(c => (string.IsNullOrEmpty(q["khMc"]) || ((string)c["khMc"]).Contains(q["khMc"]))
                    && (string.IsNullOrEmpty(q["zzsnslx"]) || (string)c["zzsnslx"] == q["zzsnslx"])
                    && (string.IsNullOrEmpty(q["nsrsbh"]) || (string)c["nsrsbh"] == q["nsrsbh"])
                    && (q["hasZh"] != "1" || c["cspKhDsfXtzhList"]?.Any() == true)
                    && (q["hasPwd"] != "1" || c["cspKhDsfXtzhList"]?.Any(z => !string.IsNullOrEmpty((string)z["mm"])) == true))
                    .Skip(System.Math.Max(index - 1, 0) * System.Math.Max(size, 1)).Take(size > 0 ? size : int.MaxValue).ToList();
                return Reply.Ok(new JArray(list));
            });
            r["/cszs/khfwda/updateQdptyh"] = CspRoutes.Auth(s, (q, u) =>
            {
                var kh = s.Row("customers", "khKhxxId", q["khxxId"]);
                if (kh == null) return Reply.Fail(404, "4040007", "客户不存在");
                kh["isQdptyh"] = q["isQdptyh"];
                return Reply.Ok(true);
            });
        }

        /// <summary>
        /// The customers of a user's organization, or null for an unknown user
        /// </summary>
        public static System.Collections.Generic.List<JObject> CustomersOfUser(StandInServer s, string userId)
        {
            var user = s.Row("users", "userId", userId);
            return user == null ? null : s.Rows("customers").Where(c => (string)c["zjZjxxId"] == (string)user["zjZjxxId"]).ToList();
        }
    }
}
