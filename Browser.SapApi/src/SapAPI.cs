using Browser.Models.ApiModels;
using Browser.Models.Models;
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
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Browser.SapApi
{
    /// <summary>
    /// CYRORIA 服务端接口：Sap中台（CSP）与财税云（OBNELIX）
    /// </summary>
    public class SapAPI
    {
        public const string API_LOGIN = "/api/foundation/account/authByCiphertext";
        private const string API_LOG_RECORD_TAG = "/api/log/insert";
        //盐
        public static readonly string Salt = "<SALT>";
        public static readonly SapUser _AdminUser = new SapUser { LoginName = "demo-admin", Password = "<ADMIN_PASSWORD>", Token = "" };

        /// <summary>
        /// Sap中台地址
        /// </summary>
        public static string CspBaseUrl { get; set; }

        /// <summary>
        /// 财税云地址
        /// </summary>
        public static string ObnelixBaseUrl { get; set; }

        private static SapUser _AppUser;
        public static SapUser AppUser
        {
            get { return _AppUser == null ? _AdminUser : _AppUser; }
            set { _AppUser = value; }
        }

        /// <summary>
        /// 请求所用的用户：已登录的应用用户，否则管理员
        /// </summary>
        private static SapUser CallUser => (AppUser != null && !AppUser.LoginName.IsEmpty() && !AppUser.Password.IsEmpty()) ? AppUser : _AdminUser;

        #region 日志

        /// <summary>
        /// 写埋点日志到服务端，返回上传失败的日志（Json），成功返回空串
        /// </summary>
        public static string WriteLogToServer(LogRecordTypeCode logType, string content, List<LogRecord> logs = null, bool isReSend = false)
        {
            try
            {
                logs = LogRecord.ForUpload(logType, content, logs, isReSend);
                var bean = new
                {
                    device = new { Device.Instance.ClientIP, Device.Instance.mac, Device.Instance.BrowserVersion, Device.Instance.CszsVersion },
                    logItem = logs
                };

                NameValueCollection nameValueCollection = new NameValueCollection();
                nameValueCollection.Add("log", JsonConvert.SerializeObject(bean));

                string url = CspBaseUrl + API_LOG_RECORD_TAG;
                var result = CspToObnelix(CspRePost(CallUser, url, nameValueCollection, 0, "application/x-www-form-urlencoded"));

                if (!result.IsEmpty())
                {
                    JObject Jdata = JObject.Parse(result);
                    if (string.Equals(Jdata["success"].ToString(), "false", StringComparison.OrdinalIgnoreCase))
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "埋点日志插入失败：" + result);
                        return JsonConvert.SerializeObject(logs);
                    }
                }
                else
                {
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
            var task = Task.Run(() => WriteLogToServer(logType, content));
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

        #region 登录与用户

        /// <summary>
        /// 登录
        /// </summary>
        public static bool Login(SapUser user, string baseurl)
        {
            var ret = UserLogin(user, baseurl);
            return ret != null;
        }

        /// <summary>
        /// 登录（密文），成功时回填用户的令牌与Id，失败返回null
        /// </summary>
        public static LogonResponse UserLogin(SapUser user, string baseurl, int timeout = 0)
        {
            try
            {
                baseurl = baseurl.IsEmpty() ? CspBaseUrl : baseurl;
                //规则：md5(salt + password)
                string md5Pwd = GetMd5Hash(Salt + user.Password);
                //规则：md5(username + salt + md5(salt + password))
                string finalCiphertext = GetMd5Hash(user.LoginName + Salt + md5Pwd);
                string url = baseurl + API_LOGIN + "?ciphertext=" + finalCiphertext + "&userName=" + Uri.EscapeDataString(user.LoginName ?? "");

                var result = CspToObnelix(CspSapGet(user, url, timeout));
                var jo = result.IsEmpty() ? null : JObject.Parse(result);
                if (jo?["success"]?.ToObject<bool>() == true)
                {
                    LogonResponse rep = jo.ToObject<LogonResponse>();
                    if (rep.data?.token != null)
                    {
                        user.Token = rep.data.token;
                        user.UserId = rep.data.curuserId;
                        user.TmpUserId = rep.data.tmpUserId;
                        user.MtNo = rep.data.mtNo;
                        return rep;
                    }
                }
                LogManager.WriteLogEx(LOGLEVEL.INFO, "登录失败：" + result);
                return null;
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, user.LoginName + "登录失败：" + e.Message + e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// 查询用户所属机构，并回填到用户
        /// </summary>
        public static ZjjgInfoResponse.ZjjgInfo FindZjxxdByUserId(SapUser user, int timeout = 0)
        {
            var jo = CspCall("/api/foundation/zjxx/findByUserId?userId=" + Esc(user.UserId), null, timeout, user);
            var info = Success(jo) ? jo["data"].ToObject<ZjjgInfoResponse.ZjjgInfo>() : null;
            if (info != null)
            {
                user.ZjjgId = info.zjZjxxId;
                user.ZjjgName = info.jgmc;
            }
            return info;
        }

        /// <summary>
        /// 企业组/客户列表
        /// </summary>
        public static List<QyzInfo> GetQyzInfos(bool isQyz, int pageSize = 10, int pageIndex = 1, string keyword = null, string khid = null, string nsrsbh = null)
        {
            var jo = CspCall("/api/customer/qyz/list", new { isQyz, pageSize, pageIndex, keyword, khid, nsrsbh });
            return Success(jo) ? jo["data"].ToObject<List<QyzInfo>>() : new List<QyzInfo>();
        }

        /// <summary>
        /// 代码表，返回 {success,message,data:[...]}，失败返回null
        /// </summary>
        public static JObject CodeValue(string code, int timeout = 0)
        {
            var jo = CspCall("/api/foundation/code/findByCode?code=" + Esc(code), null, timeout);
            return Success(jo) ? jo : null;
        }

        /// <summary>
        /// 征信用户关联的基础客户信息（财税云）
        /// </summary>
        public static List<InfraCustomerVO> QueryObnelixInfraCustomerByUserId(string userId, string khMc, string zzsnslx, string nsrsbh, string hasZh = "", string hasPwd = "", int pageIndex = 1, int pageSize = 1000000)
        {
            var jo = ObnelixCall("/cszs/customer/queryByUserId", new { userId, khMc, zzsnslx, nsrsbh, hasZh, hasPwd, pageIndex, pageSize });
            return Success(jo) ? jo["data"].ToObject<List<InfraCustomerVO>>() : new List<InfraCustomerVO>();
        }

        #endregion

        #region 权限

        /// <summary>
        /// 检查机构权限税务-征信征管（机构有该权限且该省开通该功能）
        /// </summary>
        public static bool CheckIsIdentifyingCodeOrganization(string zjZjxxId, string proviceCode, string permissionValue, string funcDm)
        {
            return IsTrue(CspCall("/api/permission/checkOrgIdentifyingCode", new { zjZjxxId, proviceCode, permissionValue, funcDm }));
        }

        /// <summary>
        /// 地区是否开通功能
        /// </summary>
        public static bool QueryAreaFunc(string funcDm, string proviceCode)
        {
            return IsTrue(CspCall("/api/permission/queryAreaFunc", new { funcDm, proviceCode }));
        }

        /// <summary>
        /// 机构权限
        /// </summary>
        public static bool CheckOrganizationPermission(string zjZjxxId, string permissionValue)
        {
            return IsTrue(CspCall("/api/permission/checkOrg", new { zjZjxxId, permissionValue }));
        }

        /// <summary>
        /// 客户权限
        /// </summary>
        public static bool CheckKhPermission(string khKhxxId, string permissionValue)
        {
            return IsTrue(CspCall("/api/permission/checkKh", new { khKhxxId, permissionValue }));
        }

        #endregion

        #region 客户服务档案 / 测试中心日志

        /// <summary>
        /// 更新全电票标志（财税云）
        /// </summary>
        public static BaseResult UpdateKhfwdaLabelIsQdptyh(string khxxId, string isQdptyh, SapUser user = null)
        {
            return ToResult(ObnelixCall("/cszs/khfwda/updateQdptyh", new { khxxId, isQdptyh, czry = (user ?? CallUser).LoginName }, user));
        }

        /// <summary>
        /// 保存测试中心接口日志，Data为日志uuid
        /// </summary>
        public static BaseResult SaveCszsApiLog(RPATaskRequest request, object data)
        {
            var res = ToResult(CspCall("/api/cszs/apiLog/save", new { request, data }));
            if (res.Code == 0)
            {
                res.Data = (res.Data as JToken)?.ToStr();
            }
            return res;
        }

        #endregion

        #region 电子税务局Cookie

        /// <summary>
        /// 查询电子税务局cookie，没有返回null
        /// </summary>
        public static string FindDzswjCookies(string uniqueNo)
        {
            var jo = CspCall("/api/dzswj/cookie/find?uniqueNo=" + Esc(uniqueNo));
            return Success(jo) ? jo["data"]?["cookies"]?.ToStr() : null;
        }

        /// <summary>
        /// 保存电子税务局cookie
        /// </summary>
        public static bool SaveDzswjCookies(string uniqueNo, string cookies, string khid, string dlzt, string xhzt)
        {
            return Success(CspCall("/api/dzswj/cookie/save", new { uniqueNo, cookies, khid, dlzt, xhzt }));
        }

        #endregion

        #region 阶段二登录

        public static BaseResult GetLoginStatusCache(string areaCode, string uuid, string khId = null)
        {
            return ToResult(CspCall("/api/login/status/get", new { areaCode, uuid, khId }));
        }

        public static BaseResult SetLoginStatusCache(string areaCode, string uuid, string cookieStr, string localStorageStr)
        {
            return ToResult(CspCall("/api/login/status/set", new { areaCode, uuid, cookieStr, localStorageStr }));
        }

        /// <summary>
        /// 验证短信登录
        /// </summary>
        public static BaseResult CheckSmsLogin(string phone, string area = "", string appType = "")
        {
            return ToResult(CspCall("/api/sms/checkLogin", new { phone, area, appType }));
        }

        /// <summary>
        /// 获取登录短信验证码（searchTime之后收到的最新一条）
        /// </summary>
        public static BaseResult GetSjVcode(string phone, string searchTime, string area = "", string appType = "")
        {
            return ToResult(CspCall("/api/sms/getVcode", new { phone, searchTime, area, appType }));
        }

        #endregion

        #region 云手机扫码登录

        public static BaseResult HasConfigCloudPhone(string khKhxxId)
        {
            return ToResult(CspCall("/api/cloudphone/hasConfig?khKhxxId=" + Esc(khKhxxId)));
        }

        public static BaseResult HasConfigCloudPhonePermission(string khKhxxId, string type = "1")
        {
            return ToResult(CspCall("/api/cloudphone/hasPermission?khKhxxId=" + Esc(khKhxxId) + "&type=" + Esc(type)));
        }

        public static BaseResult HasConfigCloudPhonePermissionNew(string khKhxxId, string xtlx)
        {
            return ToResult(CspCall("/api/cloudphone/hasPermission?khKhxxId=" + Esc(khKhxxId) + "&xtlx=" + Esc(xtlx)));
        }

        public static BaseResult QueryDllxByXtlxCode(string khKhxxId, string xtlx)
        {
            return ToResult(CspCall("/api/cloudphone/queryDllx?khKhxxId=" + Esc(khKhxxId) + "&xtlx=" + Esc(xtlx)));
        }

        /// <summary>
        /// 根据账号获取扫码登录参数
        /// </summary>
        public static object FindSmsScanInfoByAccountNo(string accountNo)
        {
            var jo = CspCall("/api/scan/findByAccountNo?accountNo=" + Esc(accountNo));
            return Success(jo) ? jo["data"] : null;
        }

        public static object FindSmsScanInfoByAccountNoNew(string accountNo, string dlfs)
        {
            var jo = CspCall("/api/scan/findByAccountNo?accountNo=" + Esc(accountNo) + "&dlfs=" + Esc(dlfs));
            return Success(jo) ? jo["data"] : null;
        }

        public static BaseResult UpdateYzStatusByDlfs(string accountNo, string dlfs, string status, string result)
        {
            return ToResult(CspCall("/api/scan/updateYzStatus", new { accountNo, dlfs, status, result }));
        }

        public static BaseResult GetKrsSupportOps(string area)
        {
            return ToResult(CspCall("/api/krs/supportOps?area=" + Esc(area)));
        }

        /// <summary>
        /// 云手机任务状态
        /// </summary>
        public static object Querytaskstatus(string taskId)
        {
            var jo = CspCall("/api/task/status?taskId=" + Esc(taskId));
            return Success(jo) ? jo["data"] : null;
        }

        public static BaseResult GenerateLoginScanTask(string khKhxxId, string accountNo)
        {
            return ToResult(CspCall("/api/task/generateLoginScan", new { khKhxxId, accountNo }));
        }

        public static BaseResult GenerateLoginScanTaskNew(string khKhxxId, string accountNo, string dlfs)
        {
            return ToResult(CspCall("/api/task/generateLoginScan", new { khKhxxId, accountNo, dlfs }));
        }

        public static BaseResult GenerateTpassTask(string khKhxxId, string multiChannelLoginUuid, string xtlxCode, string dllx = null)
        {
            return ToResult(CspCall("/api/task/generateTpass", new { khKhxxId, multiChannelLoginUuid, xtlxCode, dllx }));
        }

        public static BaseResult StopTaskBysbTaskId(string sbTaskId)
        {
            return ToResult(CspCall("/api/task/stop", new { sbTaskId }));
        }

        /// <summary>
        /// 更新实名认证二维码信息
        /// </summary>
        public static bool UpdateEwmInfo(string accountNo, string ewmId)
        {
            return Success(CspCall("/api/scan/updateEwm", new { accountNo, ewmId }));
        }

        public static bool UpdateEwmInfoNew(string accountNo, string ewmId, string dlfs)
        {
            return Success(CspCall("/api/scan/updateEwm", new { accountNo, ewmId, dlfs }));
        }

        /// <summary>
        /// 上传图片文件
        /// </summary>
        public static BaseResult CspReImgFileUploadPost(string baseUrl, UploadFileInfo fileInfo, int timeout = 0)
        {
            const string boundary = "---------------------------7db1851cd1158";
            using (var ms = new MemoryStream())
            {
                var head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileInfo.FileName +
                    "\"\r\nContent-Type: " + fileInfo.ContentType + "\r\n\r\n");
                var tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                ms.Write(head, 0, head.Length);
                ms.Write(fileInfo.FileData, 0, fileInfo.FileData.Length);
                ms.Write(tail, 0, tail.Length);
                var res = CspRePost(CallUser, baseUrl + "/api/file/upload", ms.ToArray(), timeout, "multipart/form-data; boundary=" + boundary);
                return ToResult(Parse(CspToObnelix(res)));
            }
        }

        #endregion

        #region Http

        /// <summary>
        /// Sap中台请求（GET 或 JSON POST），返回财税云风格应答
        /// </summary>
        private static JObject CspCall(string path, object body = null, int timeout = 0, SapUser user = null)
        {
            user = user ?? CallUser;
            var url = CspBaseUrl + path;
            return Parse(CspToObnelix(body == null ? CspReGet(user, url, timeout) : CspRePost(user, url, body, timeout)));
        }

        /// <summary>
        /// 财税云请求（JSON POST，应答本身即为财税云风格）
        /// </summary>
        private static JObject ObnelixCall(string path, object body, SapUser user = null)
        {
            user = user ?? CallUser;
            var url = ObnelixBaseUrl + path;
            var res = CspRePost(user, url, body);
            if (res?.Code == 200)
            {
                return Parse(res.Data.ToString());
            }
            return Parse(CspToObnelix(res));
        }

        private static JObject Parse(string json)
        {
            try
            {
                return json.IsEmpty() ? null : JObject.Parse(json);
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap应答解析异常：" + e.Message + json);
                return null;
            }
        }

        private static bool Success(JObject jo) => jo?["success"]?.Type == JTokenType.Boolean && jo["success"].ToObject<bool>();

        private static bool IsTrue(JObject jo) => Success(jo) && jo["data"]?.Type == JTokenType.Boolean && jo["data"].ToObject<bool>();

        private static BaseResult ToResult(JObject jo)
        {
            if (Success(jo))
            {
                return BaseResult.SuccessResult(jo["data"], jo["message"]?.ToStr());
            }
            return BaseResult.ErrorResult(CustomError.SAPAPI_Fail.Code, jo?["message"]?.ToStr() ?? CustomError.SAPAPI_Fail.Msg, jo?["data"]);
        }

        private static string Esc(string s) => Uri.EscapeDataString(s ?? "");

        private static WebClientHeir NewClient(SapUser user, int timeout)
        {
            // 0 表示不单独设置超时：用 WebRequest 的默认 100 秒
            WebClientHeir wb = new WebClientHeir(timeout);
            System.Net.WebHeaderCollection webHeaderCollection = new System.Net.WebHeaderCollection();
            webHeaderCollection.Add("channel", "CHANNEL_SAP_WINDOWS_RPA");
            webHeaderCollection.Add("token", user.Token);
            webHeaderCollection.Add("userName", Esc(user.LoginName));
            webHeaderCollection.Add("tmpUserId", user.TmpUserId);
            webHeaderCollection.Add("zjZjxxId", user.ZjjgId);
            webHeaderCollection.Add("pcenterpriseversion", "v" + Device.Instance.CszsVersion);
            webHeaderCollection.Add("browserVersion", "v" + Device.Instance.BrowserVersion);
            webHeaderCollection.Add("ngFilter", "ngfilter");
            wb.Headers = webHeaderCollection;
            wb.Encoding = Encoding.UTF8;
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            return wb;
        }

        /// <summary>
        /// Sap中台POST请求
        /// </summary>
        public static BaseResult CspSapPost(SapUser user, string url, object collection, int timeout = 0, string contentType = "application/json")
        {
            try
            {
                string retData = "";
                WebClientHeir wb = NewClient(user, timeout);
                wb.Headers[HttpRequestHeader.ContentType] = contentType;
                if (contentType == "application/json")
                {
                    retData = wb.UploadString(url, JsonConvert.SerializeObject(collection));
                }
                else if (contentType == "application/x-www-form-urlencoded")
                {
                    retData = Encoding.UTF8.GetString(wb.UploadValues(url, collection as NameValueCollection));
                }
                else
                {
                    retData = Encoding.UTF8.GetString(wb.UploadData(url, collection as byte[]));
                }
                return new BaseResult { Code = (int)HttpStatusCode.OK, Data = retData };
            }
            catch (WebException webEx)
            {
                return CspError(url, webEx);
            }
        }

        /// <summary>
        /// Sap中台POST请求（自动刷新Token）
        /// </summary>
        public static BaseResult CspRePost(SapUser user, string url, object collection, int timeout = 0, string contentType = "application/json")
        {
            var result = CspSapPost(user, url, collection, timeout, contentType);
            if (result == null) return null;
            if (result.Code == 200)
            {
                return result;
            }
            //token无效时重新登录后再请求一次
            if (!CspIsTokenUnInvalid(result.Data.ToString()))
            {
                if (Login(user, SapAPI.CspBaseUrl))
                    result = CspSapPost(user, url, collection, timeout, contentType);
            }
            return result;
        }

        /// <summary>
        /// Sap中台get请求
        /// </summary>
        public static BaseResult CspSapGet(SapUser user, string url, int timeout = 0)
        {
            try
            {
                WebClientHeir wb = NewClient(user, timeout);
                var retData = Encoding.UTF8.GetString(wb.DownloadData(url));
                return new BaseResult { Code = (int)HttpStatusCode.OK, Data = retData };
            }
            catch (WebException webEx)
            {
                return CspError(url, webEx);
            }
        }

        public static BaseResult CspReGet(SapUser user, string url, int timeout = 0)
        {
            var res = CspSapGet(user, url, timeout);
            if (res == null) return null;
            if (res.Code == 200)
            {
                return res;
            }
            //token无效时重新登录后再请求一次
            if (!CspIsTokenUnInvalid(res.Data.ToString()))
            {
                if (Login(user, SapAPI.CspBaseUrl))
                    res = CspSapGet(user, url, timeout);
            }
            return res;
        }

        /// <summary>
        /// Sap返回异常会走到这里：有应答时返回状态码与应答体，否则null
        /// </summary>
        private static BaseResult CspError(string url, WebException webEx)
        {
            try
            {
                HttpWebResponse errRep = webEx.Response as HttpWebResponse;
                if (errRep == null)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                    return null;
                }
                var retData = new StreamReader(errRep.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message + retData);
                return new BaseResult { Code = (int)errRep.StatusCode, Data = retData };
            }
            catch (Exception)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                return null;
            }
        }

        /// <summary>
        /// Sap中台转财税云风格
        /// </summary>
        public static string CspToObnelix(BaseResult res)
        {
            try
            {
                if (res == null)
                    return JsonConvert.SerializeObject(new { success = false, message = "Satp请求异常", data = "" });

                if (res.Code == 200)
                {
                    Object o;
                    try
                    {
                        o = JsonConvert.DeserializeObject(res?.Data.ToString());
                    }
                    catch (Exception)
                    {
                        o = res?.Data;
                    }
                    return JsonConvert.SerializeObject(new { data = o, success = true, message = "ok", errCode = "" });
                }
                else
                {
                    if (res.Data == null || res.Data.ToString().IsEmpty())
                        return "";

                    var job = JObject.Parse(res.Data.ToString());
                    return JsonConvert.SerializeObject(new { success = false, message = job["message"]?.ToString(), data = job["errCode"]?.ToString() });
                }
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "sap接口转化异常：" + e.Message + e.StackTrace);
                return JsonConvert.SerializeObject(new { success = false, message = "Sap转化异常 ：" + e.Message + e.StackTrace, data = "" });
            }
        }

        /// <summary>
        /// 判断token是否有效
        /// 无效返回false 其他返回true  
        /// </summary>
        private static bool CspIsTokenUnInvalid(string json)
        {
            ResponseBase r = null;
            try
            {
                r = JsonConvert.DeserializeObject<ResponseBase>(json);
            }
            catch { }
            if (r != null && !string.IsNullOrEmpty(r.errCode))
            {
                //token无效或者是非token不匹配(MtNo/marksOpeCode/...)
                if (r.errCode == "4010003" || r.errCode == "4010004" ||
                    (r.errCode == "4010001" && !r.message.Contains("当前财税助手版本过低") && !r.message.Contains("当前财税浏览器版本过低")) ||
                    r.errCode == "4010002" || r.errCode == "4001002")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// MD5新增加密方法
        /// </summary>
        private static string GetMd5Hash(string input)
        {
            StringBuilder sBuilder = new StringBuilder();
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("x2"));
                }
            }
            return sBuilder.ToString();
        }

        #endregion
    }
}
