// The China E-Port's path (client: Browser.Services' CustomsDeclarationBusiness). Replies are
// {success, message, data, errCode}: an enterprise's export declarations (data.json
// customsDeclarations) whose export date lies in the asked range.
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Linq;

namespace ApiServer
{
    public static class ChinaPortRoutes
    {
        public static void Register(StandInServer s)
        {
            s.Routes["/eport/declaration/query"] = q =>
            {
                if (!DateTime.TryParseExact(q["startDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var start)
                    || !DateTime.TryParseExact(q["endDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var end))
                    return Reply.Fail(400, "PARAM", "日期格式应为yyyy-MM-dd");
                if (start > end) return Reply.Fail(400, "PARAM", "起始日期不能晚于截止日期");
                return Reply.Ok(new JArray(s.Rows("customsDeclarations").Where(d => (string)d["nsrsbh"] == q["nsrsbh"]
                    && DateTime.ParseExact((string)d["ieDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture) >= start
                    && DateTime.ParseExact((string)d["ieDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture) <= end)));
            };
        }
    }
}
