using Browser.Models.ApiModels;
using Browser.Models.Convert;
using Browser.Models.Models;
using Browser.Models.YcApiModels;
using Browser.Utils.Extensions;
using Browser.Utils.Log;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Http;
using Browser.Utils.SysCommon.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Browser.YCApi
{
    /// <summary>
    /// BFIP 服务端（YC）接口
    /// </summary>
    public class YCApiUtil
    {
        private const string API_LOGIN = "/yc/api/auth/login";
        private const string API_LOG_RECORD_TAG = "/yc/api/log/insert";
        /// <summary>
        /// 令牌无效的错误码
        /// </summary>
        private const string TOKEN_INVALID = "4010003";

        public static readonly SapUser _AdminUser = new SapUser { LoginName = "demo-admin", Password = "<ADMIN_PASSWORD>", Token = "" };

        public static string YcBaseUrl { get; set; }
        public static string CspBaseUrl { get; set; }
        public static string ObnelixBaseUrl { get; set; }

        private static SapUser _AppUser;
        public static SapUser AppUser
        {
            get { return _AppUser == null ? _AdminUser : _AppUser; }
            set { _AppUser = value; }
        }

        private static SapUser CallUser => (AppUser != null && !AppUser.LoginName.IsEmpty() && !AppUser.Password.IsEmpty()) ? AppUser : _AdminUser;

        #region 配置的地址（程序目录下 Browser.ini 的 [Api] 节，未配置为空）

        private static string ConfigValue(string key) => Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini").GetStringValue("Api", key, "");

        public static string GetEnvironmentYcAPIUrl() => ConfigValue("YcApiUrl");

        public static string GetEnvironmentCspAPIUrl() => ConfigValue("CspApiUrl");

        public static string GetEnvironmentObnelixAPIUrl() => ConfigValue("ObnelixApiUrl");

        #endregion

        #region 日志

        /// <summary>
        /// 写埋点日志到服务端，返回上传失败的日志（Json），成功返回空串
        /// </summary>
        public static string WriteLogToServer(LogRecordTypeCode logType, string content, List<LogRecord> logs = null, bool isReSend = false, int timeout = 0)
        {
            try
            {
                logs = LogRecord.ForUpload(logType, content, logs, isReSend);
                var bean = new
                {
                    device = new { Device.Instance.ClientIP, Device.Instance.mac, Device.Instance.BrowserVersion, Device.Instance.CszsVersion },
                    logItem = logs
                };
                var jo = YcCall(API_LOG_RECORD_TAG, bean, timeout);
                if (!Success(jo))
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "埋点日志插入失败：" + jo);
                    return JsonConvert.SerializeObject(logs);
                }
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "向服务器写日志异常：" + e.Message);
            }
            return "";
        }

        /// <summary>
        /// 写埋点日志到服务端(支持等待或不等待)，等待时最多timeout秒并返回上传失败的日志；
        /// 不等待或等待超时时，失败的日志在上传结束后自行缓存
        /// </summary>
        public static string WriteLogToServerWait(LogRecordTypeCode logType, string content, bool isWait = true, int timeout = 20)
        {
            var task = Task.Run(() => WriteLogToServer(logType, content, null, false, timeout * 1000));
            if (isWait && task.Wait(timeout * 1000))
            {
                return task.Result;
            }
            task.ContinueWith(t =>
            {
                var records = t.Result;
                if (!records.IsEmpty())
                    FailedLogCache.SendFailLogsHandler(0, ref records, false);
            });
            return "";
        }

        #endregion

        #region 用户与机构

        /// <summary>
        /// 登录，成功时回填用户的令牌与Id，失败返回null
        /// </summary>
        public static LogonResponse UserLogin(SapUser user, string url = null, int timeout = 0)
        {
            url = url.IsEmpty() ? YcBaseUrl : url;
            var jo = Send(user, url + API_LOGIN, new { loginName = user.LoginName, password = Md5(user.Password) }, timeout);
            if (Success(jo))
            {
                var rep = jo.ToObject<LogonResponse>();
                user.Token = rep.data.token;
                user.UserId = rep.data.curuserId;
                user.TmpUserId = rep.data.tmpUserId;
                user.MtNo = rep.data.mtNo;
                return rep;
            }
            LogManager.WriteLogEx(LOGLEVEL.INFO, user.LoginName + "登录失败：" + jo);
            return null;
        }

        /// <summary>
        /// 账号信息，并回填用户的机构Id
        /// </summary>
        public static AccountVO SelectAccountVOById(SapUser user)
        {
            var jo = YcCall("/yc/api/account/get?id=" + Esc(user.UserId), null, 0, user);
            var account = Success(jo) ? jo["data"].ToObject<AccountVO>() : null;
            if (account != null)
            {
                user.ZjjgId = account.orgId;
                user.UserFullName = account.userName;
            }
            return account;
        }

        /// <summary>
        /// 用户机构信息，并回填用户的机构名称
        /// </summary>
        public static ZjjgInfoResponse.ZjjgInfo FindOrganizationVOById(SapUser user, int timeout = 0)
        {
            var jo = YcCall("/yc/api/org/get?id=" + Esc(user.ZjjgId), null, timeout, user);
            var info = Success(jo) ? jo["data"].ToObject<ZjjgInfoResponse.ZjjgInfo>() : null;
            if (info != null)
            {
                user.ZjjgName = info.jgmc;
            }
            return info;
        }

        public static EmployeeInfo UserBaseInfo(string id, string orgId)
        {
            var jo = YcCall("/yc/api/employee/get?id=" + Esc(id) + "&orgId=" + Esc(orgId));
            return Success(jo) ? jo["data"].ToObject<EmployeeInfo>() : null;
        }

        public static List<YcOrganization> GetOrganizations(SapUser user)
        {
            var jo = YcCall("/yc/api/org/list?userId=" + Esc(user.UserId), null, 0, user);
            return Success(jo) ? jo["data"].ToObject<List<YcOrganization>>() : new List<YcOrganization>();
        }

        public static List<QyzInfo> GetQyzInfos(bool isQyz, int pageSize = 10, int pageIndex = 1, string keyword = null, string khid = null, string nsrsbh = null)
        {
            var jo = YcCall("/yc/api/qyz/list", new { isQyz, pageSize, pageIndex, keyword, khid, nsrsbh });
            return Success(jo) ? jo["data"].ToObject<List<QyzInfo>>() : new List<QyzInfo>();
        }

        public static List<InfraCustomerVO> QueryObnelixInfraCustomerByUserId(string userId)
        {
            var jo = YcCall("/yc/api/customer/byUser?userId=" + Esc(userId));
            return Success(jo) ? jo["data"].ToObject<List<InfraCustomerVO>>() : new List<InfraCustomerVO>();
        }

        #endregion

        #region 客户

        /// <summary>
        /// 更新全电标志
        /// </summary>
        public static bool UpdateQdptbz(string khxxId, string flag)
        {
            return Success(YcCall("/yc/api/customer/updateQdptbz", new { khxxId, flag }));
        }

        /// <summary>
        /// 保存测试中心接口日志，Data为日志uuid
        /// </summary>
        public static BaseResult SaveCszsApiLog(RPATaskRequest request, object data)
        {
            var jo = YcCall("/yc/api/cszs/apiLog/save", new { request, data });
            if (Success(jo))
            {
                return BaseResult.SuccessResult(jo["data"]?.ToStr());
            }
            return BaseResult.ErrorResult(CustomError.SAPAPI_Fail.Code, jo?["message"]?.ToStr() ?? CustomError.SAPAPI_Fail.Msg);
        }

        /// <summary>
        /// 保存用户代收费账户
        /// </summary>
        public static bool Savedsfzh(string khKhxxId, KhDsfXtzh khDsfXtzh, FpdkAreaType fpdkAreaType)
        {
            return Success(YcCall("/yc/api/dsfzh/save", new { khKhxxId, xtzh = khDsfXtzh, areaCode = EnityConvert.TypeToAreaCode(fpdkAreaType) }));
        }

        #endregion

        #region Http

        /// <summary>
        /// YC请求（GET 或 JSON POST），令牌无效时重新登录后再请求一次
        /// </summary>
        private static JObject YcCall(string path, object body = null, int timeout = 0, SapUser user = null)
        {
            user = user ?? CallUser;
            var jo = Send(user, YcBaseUrl + path, body, timeout);
            if (jo?["errCode"]?.ToStr() == TOKEN_INVALID && UserLogin(user, YcBaseUrl, timeout) != null)
            {
                jo = Send(user, YcBaseUrl + path, body, timeout);
            }
            return jo;
        }

        private static JObject Send(SapUser user, string url, object body, int timeout)
        {
            // 0 表示不单独设置超时：用 WebRequest 的默认 100 秒
            var wc = new WebClientHeir(timeout);
            wc.Headers.Add("token", user.Token);
            wc.Headers.Add("browserVersion", "v" + Device.Instance.BrowserVersion);
            return wc.RequestJson(url, body, "YC请求");
        }

        private static bool Success(JObject jo) => jo?["success"]?.Type == JTokenType.Boolean && jo["success"].ToObject<bool>();

        private static string Esc(string s) => Uri.EscapeDataString(s ?? "");

        private static string Md5(string input)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? "")))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        #endregion
    }
}
