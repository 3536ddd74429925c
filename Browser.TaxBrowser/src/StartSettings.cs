using Browser.BrowserUI.Models;
using Browser.CoreModels.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Browser.TaxBrowser
{
    /// <summary>
    /// 启动时读取的设置：程序目录的 settings.json、用户数据目录、供应商信息、当前会话；以及 Robot 传入的调用参数
    /// </summary>
    public class StartSettings
    {
        public const string SettingsFileName = "settings.json";

        public AppSetting AppSettings { get; private set; }
        public string UserDataBaseDir { get; private set; }
        public ProviderInfo ProviderInfo { get; private set; }
        public string Session { get; private set; }

        /// <summary>
        /// 读取 dir 下的设置，用户数据放在 dir\UserData
        /// </summary>
        public static StartSettings Load(string dir)
        {
            var appSettings = ReadAppSettings(dir);
            var userDataBaseDir = Path.Combine(dir, "UserData");
            Directory.CreateDirectory(userDataBaseDir);
            // 每个浏览器进程一个会话
            var session = Process.GetCurrentProcess().Id.ToString();
            return new StartSettings
            {
                AppSettings = appSettings,
                UserDataBaseDir = userDataBaseDir,
                Session = session,
                ProviderInfo = new ProviderInfo { ID = session, Url = appSettings.Url, Port = appSettings.Port, Version = Device.Instance.BrowserVersion }
            };
        }

        /// <summary>
        /// 读取 settings.json；首次启动没有该文件时写入默认设置（与 MainWindow 首次加载相同）
        /// </summary>
        public static AppSetting ReadAppSettings(string dir)
        {
            var path = Path.Combine(dir, SettingsFileName);
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<AppSetting>(File.ReadAllText(path));
            }
            var appSettings = new AppSetting
            {
                SE = "Google",
                Start = "",
                Url = "http://127.0.0.1",
                Port = 58243,
                DefaultBrowser = "IE",
                Show2Browser = "1",
            };
            File.WriteAllText(path, JsonConvert.SerializeObject(appSettings));
            return appSettings;
        }

        /// <summary>
        /// args[0] 为 Robot 传入的调用参数（URL 编码的 ProcessCallArg JSON）；没有或无法解析时返回 null
        /// </summary>
        public static ProcessCallArg ParseCallArg(string[] args)
        {
            if (args == null || args.Length == 0 || args[0].IsEmpty())
            {
                return null;
            }
            try
            {
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, "启动参数：" + args[0]);
                return JsonConvert.DeserializeObject<ProcessCallArg>(HttpUtility.UrlDecode(args[0]));
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "启动参数解析异常：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 把调用参数交给运行中浏览器的本地服务（/Tax/ProcessCall，外部进程调用财税浏览器），返回其应答
        /// </summary>
        public string HandOn(ProcessCallArg arg)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                    return client.UploadString(AppSettings.Url + ":" + AppSettings.Port + "/Tax/ProcessCall", JsonConvert.SerializeObject(arg));
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "转交调用参数异常（" + arg.TaskName + "）：" + ex.Message);
                return "";
            }
        }
    }
}
