using Browser.ApiMedium;
using Browser.Models.ApiModels;
using Newtonsoft.Json.Linq;
using System;
using Xunit;

namespace Browser.Tests.ApiMedium
{
    /// <summary>
    /// CyvovikEnterpriseApi and JimengEnterpriseApi against the servers' stand-in (their hosts come
    /// from Browser.ini [Api], which the fixture points at it).
    /// </summary>
    [Collection("ApiServer")]
    public class EnterpriseApiTests
    {
        private readonly ApiServerFixture fx;
        private readonly ApiForCall api = ApiForCall.Instance;

        public EnterpriseApiTests(ApiServerFixture fx)
        {
            this.fx = fx;
            ApiForCall.InitUrl(fx.Url, "1");
            var user = new SapUser { LoginName = "zhangsan", Password = "Zs@123456" };
            api.UserLogin(user);
            api.SetAppUser(user, ServerType.CYRORIA);
        }

        private string SmsSince(string searchTime, string phone) => api.GetSjVcode(phone, searchTime).Data.ToString();

        [Fact]
        public void Cyvovik_LogsInSignsAndGetsTheEtaxCookieBySms_ThenFromItsCache()
        {
            var app = fx.Server.Data["cyvovikApps"][0];
            var qxy = new CyvovikEnterpriseApi((string)app["appKey"], (string)app["secret"], (string)app["publicKey"]);
            var nsrsbh = "91321000MA1AAAA01A";

            var aggOrgId = (string)qxy.CyvovikOrgCreateInfo("扬州甲贸易有限公司", nsrsbh, "3210", "", "", "", "", "王五", "", "13900000001", "13900000001").Data;
            Assert.StartsWith("TPASS", (string)qxy.CyvovikLoginExtCutCookie(aggOrgId, "王五", "x", nsrsbh).Data);
            Assert.Equal(4004, qxy.CyvovikLoginExtCutCookie("AGG-NONE", "王五", "x", nsrsbh).Code);
            Assert.NotEqual(0, qxy.CyvovikEtaxCookie(nsrsbh, "3210", "王五", "wrong", "13900000001").Code);

            var searchTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var first = (JToken)qxy.CyvovikEtaxCookie(nsrsbh, "3210", "王五", "Bs@123456", "13900000001").Data;
            if (first["needSms"] != null)
            {
                var pushed = qxy.CyvovikEtaxPushSms(nsrsbh, (string)first["taskId"], SmsSince(searchTime, "13900000001"));
                Assert.StartsWith("DZSWJ_TGC=", (string)((JToken)pushed.Data)["cookie"]);
            }

            fx.Server.Table("cyvovikTokens").Clear();
            Assert.True((bool)((JToken)qxy.CyvovikCheckAppCache(nsrsbh, "3210", "王五", "Bs@123456", "13900000001").Data)["hasCache"]);
            Assert.True((bool)((JToken)qxy.CyvovikEtaxCookie(nsrsbh, "3210", "王五", "Bs@123456", "13900000001").Data)["fromCache"]);
        }

        [Fact]
        public void Jimeng_WithAnAccount_AddsSqAndLogsInBySms()
        {
            var jm = new JimengEnterpriseApi("jm-demo", "jm-demo-pwd");
            var nsrsbh = "91321000MA1CCCC03C";

            jm.AddSqNsrsbh(nsrsbh);
            Assert.Equal(2003, jm.AddSqNsrsbh(nsrsbh).Code);
            Assert.True((bool)((JToken)jm.CheckSqNsrsbh(nsrsbh).Data)["exists"]);
            Assert.Equal(2001, new JimengEnterpriseApi("jm-demo", "wrong").CheckSqNsrsbh(nsrsbh).Code);
            Assert.Equal(3002, jm.GotoEtax("江苏", nsrsbh, "不存在的人").Code);

            var searchTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Assert.Equal(0, jm.SmsSend("江苏", nsrsbh, "赵六", "Bs@654321", "13900000003").Code);
            Assert.NotEqual(0, jm.SmsRecv("江苏", nsrsbh, "赵六", "000000").Code);
            var cookies = (string)((JToken)jm.SmsRecv("江苏", nsrsbh, "赵六", SmsSince(searchTime, "13900000003")).Data)["cookies"];

            Assert.Equal(cookies, (string)((JToken)jm.NoSmsLogin("江苏", nsrsbh, "赵六", "Bs@654321", "13900000003").Data)["cookies"]);
            Assert.Equal(cookies, (string)((JToken)jm.GotoEtax("江苏", nsrsbh, "赵六").Data)["cookies"]);
        }
    }
}
