using Browser.ApiMedium;
using Browser.Models;
using Browser.Models.ApiModels;
using Browser.SapApi;
using Browser.Utils.Log;
using Browser.YCApi;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xunit;

namespace Browser.Tests.ApiMedium
{
    /// <summary>
    /// The facade's jobs through ApiForCall and the three clients, against the servers' stand-in.
    /// </summary>
    [Collection("ApiServer")]
    public class ApiForCallTests
    {
        private readonly ApiServerFixture fx;
        private readonly ApiForCall api = ApiForCall.Instance;

        public ApiForCallTests(ApiServerFixture fx)
        {
            this.fx = fx;
            ApiForCall.InitUrl(fx.Url, "1");
        }

        private SapUser LoginAs(string name, string password, ServerType serverType)
        {
            var user = new SapUser { LoginName = name, Password = password };
            Assert.NotNull(api.UserLogin(user, null, serverType));
            api.SetAppUser(user, serverType);
            return user;
        }

        [Theory]
        [InlineData(ServerType.CYRORIA)]
        [InlineData(ServerType.BFIP)]
        public void UserLogin_ThenReadsOrganisationAndCustomers_AndRefusesAWrongPassword(ServerType serverType)
        {
            Assert.Null(api.UserLogin(new SapUser { LoginName = "zhangsan", Password = "wrong" }, null, serverType));

            var user = LoginAs("zhangsan", "Zs@123456", serverType);
            api.SelectAccountVOById(user, serverType);
            var org = api.FindZjxxdByUserId(user, serverType);

            Assert.Equal("U1001", user.UserId);
            Assert.Equal("扬州示例财税服务有限公司", org.jgmc);
            Assert.Equal("ZJ01", user.ZjjgId);
            Assert.Equal(new[] { "KH001", "KH003" }, api.GetQyzInfos(true, serverType: serverType).Select(k => k.khxxId));
            var customers = api.QueryObnelixInfraCustomerByUserId(null, null, null, userId: user.UserId, serverType: serverType);
            Assert.Equal("13900000001", customers.Single(c => c.khKhxxId == "KH001").cspKhDsfXtzhList.Single().sjhm);
            Assert.DoesNotContain(customers, c => c.khKhxxId == "KH004");
        }

        [Fact]
        public void QueryObnelixInfraCustomerByUserId_SendsTheFilters()
        {
            var user = LoginAs("zhangsan", "Zs@123456", ServerType.CYRORIA);

            Assert.Equal(new[] { "KH002", "KH003" }, api.QueryObnelixInfraCustomerByUserId(null, "2", null, userId: user.UserId).Select(c => c.khKhxxId));
        }

        [Theory]
        [InlineData(ServerType.CYRORIA)]
        [InlineData(ServerType.BFIP)]
        public void ExpiredToken_IsRenewedByLoggingInAgain(ServerType serverType)
        {
            LoginAs("lisi", "Ls@123456", serverType);
            fx.Server.Table("tokens").Clear();

            Assert.Equal(new[] { "KH004" }, api.GetQyzInfos(false, serverType: serverType).Select(k => k.khxxId));
        }

        [Theory]
        [InlineData(ServerType.CYRORIA)]
        [InlineData(ServerType.OPEN)]
        public void EtaxCookies_SavedThenFound(ServerType serverType)
        {
            LoginAs("zhangsan", "Zs@123456", ServerType.CYRORIA);
            var uniqueNo = "KH001-" + Guid.NewGuid().ToString("N");

            Assert.Null(api.ApiCookieFind(uniqueNo, serverType));
            api.ApiCookieSave(uniqueNo, "DZSWJ_TGC=abc", "3210", "1", "KH001", "1", serverType);

            Assert.Equal("DZSWJ_TGC=abc", api.ApiCookieFind(uniqueNo, serverType));
        }

        [Theory]
        [InlineData("identifying", "ZJ01", "32", true)]
        [InlineData("identifying", "ZJ01", "11", false)]
        [InlineData("identifying", "ZJ02", "32", false)]
        [InlineData("org", "ZJ02", "rpa:fpdk", true)]
        [InlineData("org", "ZJ02", "rpa:sb_login_inputcode", false)]
        [InlineData("kh", "KH001", "rpa:fpdk", true)]
        [InlineData("kh", "KH002", "rpa:fpdk", false)]
        public void PermissionChecks_FollowThePermissionRows(string check, string id, string arg, bool expected)
        {
            LoginAs("zhangsan", "Zs@123456", ServerType.CYRORIA);

            var actual = check == "identifying" ? api.CheckIsIdentifyingCodeOrganization(id, arg)
                : check == "org" ? api.CheckOrganizationPermission(id, arg)
                : api.CheckKhPermission(id, arg);

            Assert.Equal(expected, actual);
        }

        [Fact]
        public void SmsAndScanLogin_CheckPhoneRunAndStopTaskUpdateQrCode()
        {
            LoginAs("zhangsan", "Zs@123456", ServerType.CYRORIA);

            Assert.Equal(0, api.CheckSmsLogin("13900000001", "3210").Code);
            Assert.NotEqual(0, api.CheckSmsLogin("13700000000").Code);
            Assert.Equal(true, ((JToken)api.HasConfigCloudPhone("KH001").Data).ToObject<bool>());
            Assert.NotEqual(0, api.GenerateLoginScanTask("KH002", "13900000001").Code);

            var taskId = api.GenerateLoginScanTaskNew("KH001", "13900000001", "1").Data.ToString();
            Assert.Equal("执行中", (string)((JToken)api.Querytaskstatus(taskId).Data)["statusMc"]);
            Assert.Equal(0, api.StopTaskBysbTaskId(taskId).Code);
            Assert.Equal("已停止", (string)((JToken)api.Querytaskstatus(taskId).Data)["statusMc"]);
            Assert.NotEqual(0, api.StopTaskBysbTaskId("TASK-NONE").Code);

            Assert.Equal(0, api.UpdateEwmInfoNew("13900000001", "EWM-7", "2").Code);
            Assert.Equal("EWM-7", (string)((JToken)api.FindSmsScanInfoByAccountNoNew("13900000001", "2").Data)["ewmId"]);
            Assert.NotEqual(0, api.UpdateEwmInfo("13700000000", "EWM-8").Code);
        }

        [Fact]
        public void SmsCode_SentByQuickLogin_IsFetchedAndOpensTheLogin()
        {
            LoginAs("zhangsan", "Zs@123456", ServerType.CYRORIA);
            var searchTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            api.DeleteShareCookie("R1", "91321000MA1CCCC03C", "13900000003");

            Assert.True((bool)((JToken)api.TryQuickLogin("R1", "91321000MA1CCCC03C", "13900000003", "Bs@654321", "3210").Data)["needSms"]);
            var code = api.GetSjVcode("13900000003", searchTime).Data.ToString();
            Assert.NotEqual(0, api.QuickLogin("R1", "91321000MA1CCCC03C", "13900000003", "Bs@654321", "3210", "000000").Code);
            var cookies = (string)((JToken)api.QuickLogin("R1", "91321000MA1CCCC03C", "13900000003", "Bs@654321", "3210", code).Data)["cookies"];

            Assert.Equal(cookies, (string)((JToken)api.OnekeyCertLogin("R2", "91321000MA1CCCC03C", "13900000003", "Bs@654321", "3210", null, "3").Data)["cookies"]);
            Assert.NotEqual(0, api.OnekeyCertLogin("R3", "91321000MA1CCCC03C", "13900000003", "wrong", "3210", null, "3").Code);
        }

        [Theory]
        [InlineData(ServerType.CYRORIA)]
        [InlineData(ServerType.BFIP)]
        public void ActivityLogs_AreUploaded_AndAFailedUploadIsKeptAndResent(ServerType serverType)
        {
            var sent = Guid.NewGuid().ToString("N");
            var failed = Guid.NewGuid().ToString("N");
            bool OnServer(string marker) => fx.Server.Table("logs").Values.Any(l => ((string)l["content"]).Contains(marker));

            api.WriteLogToServer(LogRecordTypeCode.MenuClickTimesCode, new MdLogContent { MenuName = sent }, serverType);
            Assert.True(OnServer(sent));

            var good = serverType == ServerType.BFIP ? YCApiUtil.YcBaseUrl : SapAPI.CspBaseUrl;
            SetUrl(serverType, "http://127.0.0.1:1");
            try
            {
                api.WriteLogToServer(LogRecordTypeCode.MenuClickTimesCode, new MdLogContent { MenuName = failed }, serverType);
            }
            finally
            {
                SetUrl(serverType, good);
            }
            Assert.False(OnServer(failed));
            Assert.Contains(FailedLogCache.GetUnReSendFailLogs(), l => l.LogRecord.Contains(failed));

            api.ReWriteLogToServer(serverType);

            var resent = fx.Server.Table("logs").Values.Single(l => ((string)l["content"]).Contains(failed));
            Assert.Equal(LogRecordTypeCode.MenuClickTimesCode.Code, (string)resent["logType"]);
            Assert.True((bool)JObject.Parse((string)resent["content"])["IsReSend"]);
            Assert.DoesNotContain(FailedLogCache.GetUnReSendFailLogs(), l => l.LogRecord.Contains(failed));
        }

        private static void SetUrl(ServerType serverType, string url)
        {
            if (serverType == ServerType.BFIP)
            {
                YCApiUtil.YcBaseUrl = url;
            }
            else
            {
                SapAPI.CspBaseUrl = url;
            }
        }
    }
}
