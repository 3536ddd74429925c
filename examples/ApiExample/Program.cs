// Example: the back-end jobs through Browser.ApiMedium against the servers' stand-in.
// Start the stand-in first: mono stubs/ApiServer/bin/Debug/ApiServer.exe 18080
// Then: mono examples/ApiExample/bin/Debug/ApiExample.exe http://127.0.0.1:18080 stubs/ApiServer/data.json
using Browser.ApiMedium;
using Browser.Models;
using Browser.Models.ApiModels;
using Browser.SapApi;
using Browser.Utils.SysCommon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;

namespace ApiExample
{
    public static class Program
    {
        private static void Show(string job, object result) => Console.WriteLine(job + "：" + (result is string s ? s : JsonConvert.SerializeObject(result)));

        public static void Main(string[] args)
        {
            var server = args[0];
            var app = JObject.Parse(File.ReadAllText(args[1]))["cyvovikApps"][0];
            // The setting that points the fixed hosts at the stand-in: Browser.ini [Api] beside the exe
            var ini = Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini");
            foreach (var key in new[] { "OpenApiUrl", "CyvovikApiUrl", "JimengApiUrl" })
            {
                ini.WriteValue("Api", key, server);
            }
            // The environment string is the stand-in's address; "1" selects the CYRORIA servers
            ApiForCall.InitUrl(server, "1");
            var api = ApiForCall.Instance;

            // 1. Log in, read the user's organisation and customers
            Show("错误密码登录", api.UserLogin(new SapUser { LoginName = "zhangsan", Password = "wrong" }) == null ? "拒绝" : "通过");
            var user = new SapUser { LoginName = "zhangsan", Password = "Zs@123456" };
            Show("登录", api.UserLogin(user)?.data);
            api.SetAppUser(user, ApiForCall.Server);
            Show("所属机构", api.FindZjxxdByUserId(user));
            Show("企业组", api.GetQyzInfos(true));
            Show("客户（有账号）", api.QueryObnelixInfraCustomerByUserId(null, null, null, hasZh: "1", userId: user.UserId));
            Show("代码表SFLX", api.CodeValueArray("SFLX"));
            var ycUser = new SapUser { LoginName = "lisi", Password = "Ls@123456" };
            Show("YC登录", api.UserLogin(ycUser, null, ServerType.BFIP)?.data.curuserId);
            Show("YC账号", api.SelectAccountVOById(ycUser, ServerType.BFIP));
            Show("YC所属机构", api.FindZjxxdByUserId(ycUser, ServerType.BFIP));
            Show("YC客户", api.QueryObnelixInfraCustomerByUserId(null, null, null, userId: ycUser.UserId, serverType: ServerType.BFIP));

            // 2. Save then find e-tax cookies (CSP and OPEN)
            api.ApiCookieSave("KH001-13900000001", "DZSWJ_TGC=abc123", "3210", "1", "KH001", "1");
            Show("查找cookie", api.ApiCookieFind("KH001-13900000001"));
            api.ApiCookieSave("OPEN-KH001", "TGC=open456", "3210", "2", "KH001", "1", ServerType.OPEN);
            Show("查找cookie(OPEN)", api.ApiCookieFind("OPEN-KH001", ServerType.OPEN));
            Show("查找未保存的cookie", api.ApiCookieFind("NO-SUCH") ?? "null");

            // 3. Permission checks
            Show("征信征管权限(江苏)", api.CheckIsIdentifyingCodeOrganization(user.ZjjgId, "32"));
            Show("征信征管权限(北京)", api.CheckIsIdentifyingCodeOrganization(user.ZjjgId, "11"));
            Show("客户权限rpa:fpdk", api.CheckKhPermission("KH001", "rpa:fpdk") + "/" + api.CheckKhPermission("KH002", "rpa:fpdk"));

            // 4. SMS and scan-login calls
            Show("短信登录检查", api.CheckSmsLogin("13900000001", "3210"));
            Show("短信登录检查(未开通)", api.CheckSmsLogin("13700000000"));
            Show("云手机配置", api.HasConfigCloudPhone("KH001").Data + "/" + api.HasConfigCloudPhone("KH002").Data);
            Show("登录方式", api.QueryDllxByXtlxCode("KH001", "1").Data);
            Show("扫码参数", api.FindSmsScanInfoByAccountNoNew("13900000001", "1").Data);
            var task = api.GenerateLoginScanTaskNew("KH001", "13900000001", "1");
            Show("生成扫码任务", task);
            Show("任务状态", api.Querytaskstatus(task.Data.ToString()).Data);
            Show("停止任务", api.StopTaskBysbTaskId(task.Data.ToString()).Code);
            Show("任务状态(停止后)", ((JToken)api.Querytaskstatus(task.Data.ToString()).Data)["statusMc"]);
            Show("更新二维码", api.UpdateEwmInfoNew("13900000001", "EWM-001", "1").Code);
            Show("阶段二缓存", api.SetLoginStatusCache("3210", "uuid-1", "c=1", "{}").Code + " -> " + api.GetLoginStatusCache("3210", "uuid-1").Data);

            // 5. Activity logs, a failed upload kept and resent
            api.WriteLogToServer(LogRecordTypeCode.MenuClickTimesCode, new MdLogContent { MenuName = "发票勾选" });
            Show("日志条数", LogCount(server));
            var cspUrl = SapAPI.CspBaseUrl;
            SapAPI.CspBaseUrl = "http://127.0.0.1:1";
            api.WriteLogToServer(LogRecordTypeCode.MenuClickTimesCode, new MdLogContent { MenuName = "申报清册" });
            Show("上传失败后日志条数", LogCount(server));
            SapAPI.CspBaseUrl = cspUrl;
            api.ReWriteLogToServer();
            Show("重传后日志条数", LogCount(server));

            // 6. Enterprise APIs
            var qxy = new CyvovikEnterpriseApi((string)app["appKey"], (string)app["secret"], (string)app["publicKey"]);
            Show("企享云创建企业", qxy.CyvovikOrgCreateInfo("扬州甲贸易有限公司", "91321000MA1AAAA01A", "3210", "", "", "", "", "王五", "", "13900000001", "13900000001"));
            var searchTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var etax = qxy.CyvovikEtaxCookie("91321000MA1AAAA01A", "3210", "王五", "Bs@123456", "13900000001");
            Show("企享云取cookie", etax);
            var code = api.GetSjVcode("13900000001", searchTime).Data?.ToString();
            Show("短信验证码", code);
            Show("企享云提交短信", qxy.CyvovikEtaxPushSms("91321000MA1AAAA01A", ((JToken)etax.Data)["taskId"].ToString(), code));
            Show("企享云缓存检查", qxy.CyvovikCheckAppCache("91321000MA1AAAA01A", "3210", "王五", "Bs@123456", "13900000001").Data);
            Show("企享云错误密码", qxy.CyvovikEtaxCookie("91321000MA1AAAA01A", "3210", "王五", "bad", "13900000001").Msg);

            var jm = new JimengEnterpriseApi("jm-demo", "jm-demo-pwd");
            Show("即梦添加速签", jm.AddSqNsrsbh("91321000MA1AAAA01A").Code);
            Show("即梦检查速签", jm.CheckSqNsrsbh("91321000MA1AAAA01A").Data);
            Show("即梦无短信登录(首次)", jm.NoSmsLogin("江苏", "91321000MA1AAAA01A", "王五", "Bs@123456", "13900000001").Msg);
            searchTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Show("即梦发短信", jm.SmsSend("江苏", "91321000MA1AAAA01A", "王五", "Bs@123456", "13900000001").Msg);
            code = api.GetSjVcode("13900000001", searchTime).Data?.ToString();
            Show("即梦收短信", jm.SmsRecv("江苏", "91321000MA1AAAA01A", "王五", code).Data);
            Show("即梦跳转电子税务局", jm.GotoEtax("江苏", "91321000MA1AAAA01A", "王五").Data);
            Show("即梦错误账号", new JimengEnterpriseApi("jm-demo", "bad").CheckSqNsrsbh("91321000MA1AAAA01A").Msg);
        }

        private static string LogCount(string server) => new WebClient().DownloadString(server + "/api/log/count");
    }
}
