/*
 * Talks to the Csp web service over HTTP. It logs a user in with a salted MD5 ciphertext, sends
 * GET and POST requests carrying that user's token and client-version headers, and posts tracking
 * logs together with the Device snapshot. The base address is fixed in the static constructor from
 * RunEnvironment.ini beside the running exe. The Csp request methods return a BaseResult holding
 * the HTTP status and body, or null when no response came back. CspRePost and CspReGet add one
 * re-login and retry on token errors, and CspToObnelix turns any BaseResult into one JSON
 * envelope.
 */
using Browser.PrinterControl.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Http;
using Microsoft.VisualBasic.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Browser.PrinterControl.Utils
{
    /// <summary>
    /// Every member is static, so AppUser, the admin users and CspBaseUrl are shared by the whole
    /// process. A login writes the new token into the SapUser object passed in, so later requests
    /// made with that same object send the new token.
    /// </summary>
    public class SapAPI
    {
        /// <summary>
        /// UserLogin appends the ciphertext and user name to this path as query parameters and
        /// sends it as a GET.
        /// </summary>
        public const string API_LOGIN = "/api/foundation/account/authByCiphertext";
        /// <summary>
        /// WriteLogToServer appends this path to CspBaseUrl.
        /// </summary>
        private const string API_LOG_RECORD_TAG = "/api/log/insert";
        //盐
        public static readonly string Salt = "<SALT>";
        /// <summary>
        /// Has no initializer; the static constructor fills it after _AdminUser's initializer has
        /// run.
        /// </summary>
        public static readonly SapUser _AdminUser_Prod;
        /// <summary>
        /// Fallback account: AppUser returns it while no app user is set, and WriteLogToServer uses
        /// it when the app user lacks a login name or password.
        /// </summary>
        public static readonly SapUser _AdminUser = new SapUser { LoginName = "demo-admin", Password = "<ADMIN_PASSWORD>", Token = "" };

        private static SapUser _AppUser;        
        public static SapUser AppUser
        {
            // _AdminUser is readonly and set by its initializer, so this getter never returns
            // null; assigning null brings the admin fallback back.
            get { return _AppUser == null ? _AdminUser : _AppUser; }
            set { _AppUser = value; }
        }
        /// <summary>
        /// Static field initializers run before this body, so _AdminUser already exists when it is
        /// copied here. CspBaseUrl has no initializer, so the value assigned here is not
        /// overwritten afterwards.
        /// </summary>
        static SapAPI()
        {
            _AdminUser_Prod = _AdminUser.DeepCopy();
            // An unknown or missing environment gives an empty base address, so request URLs then
            // consist of the API path alone.
            CspBaseUrl = ToCspAPIUrl(GetEnvironmentFromLocal());
        }

        /// <summary>
        /// 写埋点日志到服务端
        /// </summary>
        public static string WriteLogToServer(string logType, string content, List<LogRecord> logs = null, bool isReSend = false)
        {
            // Returns an empty string when the server accepted the logs or when an exception
            // occurred. Returns the JSON of the log list when the server answered with success
            // false or the wrapped result was empty, so the caller can keep that JSON and send it
            // again later with isReSend set.
            try
            {
                //如果没有值则自己组装
                if (null == logs)
                {
                    // With no list given, one record is built, stamped with the process-wide GUID
                    // and the local time to the second.
                    logs = new List<LogRecord>()
                    {
                        new LogRecord{seq= Device.GUID, logTime=DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), logType=logType, content=content}
                    };
                }
                if (isReSend)
                {
                    logs.ForEach(x =>
                    {
                        try
                        {
                            JObject json = JObject.Parse(x.content.Trim());
                            // Only content that parses as a JSON object gets the flag. Its opening
                            // brace is replaced by a prefix that holds IsReSend, so {"a":1}
                            // becomes {"IsReSend":true,"a":1}. Plain text or an array fails the
                            // parse and is left unchanged, and the list items are changed in
                            // place.
                            x.content = "{\"IsReSend\":true," + x.content.Trim().Substring(1);
                        }
                        catch { }
                    });
                }
                // Serializing Device.Instance runs every Device getter, so building this payload
                // may read files, the registry or hardware data.
                var bean = new
                {
                    device = Device.Instance,
                    logItem = logs
                };

                NameValueCollection nameValueCollection = new NameValueCollection();
                // The whole payload travels as one JSON string in the form field named log.
                nameValueCollection.Add("log", JsonConvert.SerializeObject(bean));

                string url = CspBaseUrl + API_LOG_RECORD_TAG;

                // The app user is preferred only when it has both a login name and a password.
                var user = (AppUser != null && !AppUser.LoginName.IsEmpty() && !AppUser.Password.IsEmpty()) ? AppUser : _AdminUser;
                // CspRePost may log the chosen user in again and retry once. CspToObnelix gives an
                // empty string when the server returned an error status with an empty body.
                var result = CspToObnelix(CspRePost(user, url, nameValueCollection, 0, "application/x-www-form-urlencoded"));

                if (!result.IsEmpty())
                {
                    JObject Jdata = JObject.Parse(result);
                    // A JSON boolean prints as True or False, hence the case-insensitive compare.
                    // The envelope for a 200 reply has success true, and the one for an error
                    // status has success false.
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
                // Failures are logged at INFO level and fall through to the empty return, so the
                // caller receives no list to resend.
                LogManager.WriteLogEx(LOGLEVEL.INFO, "向服务器写日志异常：" + e.Message);
            }
            return "";
        }

        /// <summary>
        /// 登录
        /// </summary>
        public static bool Login(SapUser user, string baseurl)
        {
            // Exceptions from UserLogin are not caught here and reach the caller.
            var ret = UserLogin(user, baseurl);
            return ret != null;
        }

        /// <summary>
        /// 登录
        /// </summary>
        public static LogonResponse UserLogin(SapUser user, string baseurl, int timeout = 0)
        {
            // On success, writes the token, user id, temporary user id and mtNo into the given
            // user and returns the response. Returns null when no token came back, and logs and
            // rethrows any exception.
            try
            {
                //规则：md5(salt + password)
                string md5Pwd = GetMd5Hash(Salt + user.Password);
                //规则：md5(username + salt + md5(salt + password))
                string finalCiphertext = GetMd5Hash(user.LoginName + Salt + md5Pwd);
                // Both hashes come from GetMd5Hash as 32 lowercase hex characters.
                string url = baseurl + API_LOGIN + "?ciphertext=" + finalCiphertext + "&userName=" + user.LoginName;

                System.Net.WebHeaderCollection webHeaderCollection = new System.Net.WebHeaderCollection();
                webHeaderCollection.Add("channel", "CHANNEL_SAP_WINDOWS_RPA");
                webHeaderCollection.Add("pcenterpriseversion", "v" + Device.Instance.CszsVersion);
                webHeaderCollection.Add("ngFilter", "ngfilter");
                // CspSapGet builds its own header set from the user, including the current token,
                // which is still empty for _AdminUser before its first login.
                var result = CspToObnelix(CspSapGet(user, url, timeout));

                // CspToObnelix puts the parsed server body under data, so data.token here is the
                // token field at the top level of the server's own reply.
                LogonResponse rep = JsonConvert.DeserializeObject<LogonResponse>(result);
                if (rep != null && rep.data?.token != null)
                {
                    user.Token = rep.data.token;
                    user.UserId = rep.data.curuserId;
                    user.TmpUserId = rep.data.tmpUserId;
                    user.MtNo = rep.data.mtNo;
                    return rep;
                }
                LogManager.WriteLogEx(LOGLEVEL.INFO, "登录失败：" + result);
                return null;
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, user.LoginName + "登录失败：" + e.Message + e.StackTrace);
                // A bare throw keeps the original stack trace; Login and CspRePost let the
                // exception pass on to their callers.
                throw;
            }
        }

        /// <summary>
        /// Http请求
        /// </summary>
        public static string HttpPost(string url, NameValueCollection collection, System.Net.WebHeaderCollection webHeaderCollection = null, int timeout = 0)
        {
            // Any failure, including an HTTP error status, is logged and turned into an empty
            // string, so the body of an error reply is not returned.
            try
            {
                WebClientHeir wc = new WebClientHeir(timeout);
                wc.Encoding = Encoding.UTF8;
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                wc.Headers = webHeaderCollection;
                // This setting is process-wide. The OR adds TLS 1.1 and 1.2 without switching off
                // protocols that are already enabled.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                byte[] retBytes = wc.UploadValues(url, collection);
                return Encoding.UTF8.GetString(retBytes);
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Http请求(" + url + ")异常：" + e.Message);
            }
            return "";
        }

        /// <summary>
        /// Sap中台Http请求
        /// </summary>
        public static Models.BaseResult CspHttpPost(string url, NameValueCollection collection, System.Net.WebHeaderCollection webHeaderCollection = null, int timeout = 0)
        {
            // Only WebException is handled here; any other exception propagates to the caller.
            try
            {
                WebClientHeir wc = new WebClientHeir(timeout);
                wc.Encoding = Encoding.UTF8;
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                wc.Headers = webHeaderCollection;
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                byte[] retBytes = wc.UploadValues(url, collection);
                // WebClient throws for non-success statuses, so reaching this line means success,
                // and any success status is recorded as 200.
                int httpStatusCode = (int)HttpStatusCode.OK;
                return new Models.BaseResult { Code = httpStatusCode, Data = Encoding.UTF8.GetString(retBytes) };
            }
            catch (WebException webEx)
            {
                try
                {
                    //Sap返回异常会走到这里
                    HttpWebResponse errRep = webEx.Response as HttpWebResponse;
                    // With no HTTP response at all, as after a connection failure or a timeout,
                    // the result is null, which the retry wrappers and CspToObnelix treat as no
                    // answer.
                    if (errRep == null)
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                        return null;
                    }

                    // An error status still carries a body. It is returned with the real status
                    // code so that callers can read errCode from it.
                    var retData = new StreamReader(errRep.GetResponseStream(), Encoding.UTF8).ReadToEnd();

                    if (errRep.StatusCode.ToString().IsEmpty())
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                        return null;
                    }

                    int httpStatusCode = (int)errRep.StatusCode;
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message + retData);
                    return new Models.BaseResult { Code = httpStatusCode, Data = retData };
                }
                catch (Exception)
                {
                    // Reading the error body can fail as well, and that case also yields null.
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Sap中台POST请求
        /// </summary>
        public static string SapPost(SapUser user, string url, NameValueCollection collection, int timeout = 0)
        {
            // Sends the user's token and identity headers plus the client versions. Every failure,
            // including an error status, becomes an empty string.
            try
            {
                WebClientHeir wb = new WebClientHeir(timeout);
                System.Net.WebHeaderCollection webHeaderCollection = new System.Net.WebHeaderCollection();
                webHeaderCollection.Add("channel", "CHANNEL_SAP_WINDOWS_RPA");
                webHeaderCollection.Add("token", user.Token);
                webHeaderCollection.Add("userName", user.LoginName);
                webHeaderCollection.Add("tmpUserId", user.TmpUserId);
                webHeaderCollection.Add("zjZjxxId", user.ZjjgId);
                // Reading these Device versions may hit the disk the first time they are used.
                webHeaderCollection.Add("pcenterpriseversion", "v" + Device.Instance.CszsVersion);
                webHeaderCollection.Add("browserVersion", "v" + Device.Instance.BrowserVersion);
                webHeaderCollection.Add("ngFilter", "ngfilter");
                // The headers are replaced first and the content type is set afterwards, so the
                // content type ends up in the collection that is actually sent.
                wb.Headers = webHeaderCollection;
                wb.Encoding = Encoding.UTF8;                
                wb.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                byte[] retBytes = wb.UploadValues(url, collection);                
                return Encoding.UTF8.GetString(retBytes);
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + e.Message);
            }
            return "";
        }


        /// <summary>
        /// Sap中台POST请求
        /// </summary>
        public static Models.BaseResult CspSapPost(SapUser user, string url, object collection, int timeout = 0, string contentType = "application/json")
        {
            // The content type decides how collection is sent: an object serialized to JSON, a
            // NameValueCollection as form fields, or a prebuilt byte array for the one multipart
            // boundary matched. The comparison is exact, so any other content type sends nothing
            // and returns 200 with empty Data.
            try
            {
                string retData = "";
                WebClientHeir wb = new WebClientHeir(timeout);
                System.Net.WebHeaderCollection webHeaderCollection = new System.Net.WebHeaderCollection();
                webHeaderCollection.Add("channel", "CHANNEL_SAP_WINDOWS_RPA");
                webHeaderCollection.Add("token", user.Token);
                webHeaderCollection.Add("userName", user.LoginName);
                webHeaderCollection.Add("tmpUserId", user.TmpUserId);
                webHeaderCollection.Add("zjZjxxId", user.ZjjgId);
                webHeaderCollection.Add("pcenterpriseversion", "v" + Device.Instance.CszsVersion);
                webHeaderCollection.Add("browserVersion", "v" + Device.Instance.BrowserVersion);
                webHeaderCollection.Add("ngFilter", "ngfilter");
                wb.Headers = webHeaderCollection;
                wb.Encoding = Encoding.UTF8;
                wb.Headers[HttpRequestHeader.ContentType] = contentType;
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                int httpStatusCode = (int)HttpStatusCode.OK;
                if (contentType == "application/json")
                {
                    string postData = JsonConvert.SerializeObject(collection);
                    // Example: an anonymous object with id = 5 is posted as the text {"id":5}.
                    retData = wb.UploadString(url, postData);
                }
                else if (contentType == "application/x-www-form-urlencoded")
                {
                    // collection must be a NameValueCollection here; otherwise the cast gives null
                    // and UploadValues throws an ArgumentNullException, which this method does not
                    // catch.
                    NameValueCollection n = collection as NameValueCollection;
                    byte[] retBytes = wb.UploadValues(url, n);
                    retData = Encoding.UTF8.GetString(retBytes);
                }
                else if(contentType == "multipart/form-data; boundary=---------------------------7db1851cd1158")
                {
                    // The bytes must already form a multipart body built with exactly this
                    // boundary, since only the header names it.
                    byte[] n = collection as byte[];
                    byte[] retBytes = wb.UploadData(url, n);
                    retData = Encoding.UTF8.GetString(retBytes);
                }
                return new Models.BaseResult { Code = httpStatusCode, Data = retData };
            }
            catch (WebException webEx)
            {
                try
                {
                    //Sap返回异常会走到这里
                    HttpWebResponse errRep = webEx.Response as HttpWebResponse;
                    if (errRep == null)
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                        return null;
                    }

                    var retData = new StreamReader(errRep.GetResponseStream(), Encoding.UTF8).ReadToEnd();

                    if (errRep.StatusCode.ToString().IsEmpty())
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                        return null;
                    }

                    int httpStatusCode = (int)errRep.StatusCode;
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message + retData);
                    return new Models.BaseResult { Code = httpStatusCode, Data = retData };
                }
                catch (Exception)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Sap中台POST请求（自动刷新Token）
        /// </summary>
        public static Models.BaseResult CspRePost(SapUser user, string url, object collection, int timeout = 0, string contentType = "application/json")
        {
            // A null result means no response and is returned as is, and a 200 is returned at
            // once. Otherwise a token error in the body leads to a login against CspBaseUrl that
            // refreshes the user's token, then one more send. When the login fails or the error is
            // not about the token, the first error result is returned.
            var result = CspSapPost(user, url, collection, timeout, contentType);
            if (result == null) return null;
            if (result.Code == (int)HttpStatusCode.OK)
            {
                return result;
            }
            //token无效时重新登录后再请求一次
            if (!CspIsTokenUnInvalid(result.Data.ToString()))
            {
                // Login returns false when no token came back and throws on other errors, so an
                // exception here leaves CspRePost.
                if (Login(user, SapAPI.CspBaseUrl))
                    result = CspSapPost(user, url, collection, timeout, contentType);
            }
            return result;
        }

        /// <summary>
        /// Sap中台get请求
        /// </summary>
        public static Models.BaseResult CspSapGet(SapUser user, string url, int timeout = 0)
        {
            // Uses the same header set as CspSapPost but no content type; DownloadData performs
            // the GET.
            try
            {
                WebClientHeir wb = new WebClientHeir(timeout);
                System.Net.WebHeaderCollection webHeaderCollection = new System.Net.WebHeaderCollection();
                webHeaderCollection.Add("channel", "CHANNEL_SAP_WINDOWS_RPA");
                webHeaderCollection.Add("token", user.Token);
                webHeaderCollection.Add("userName", user.LoginName);
                webHeaderCollection.Add("tmpUserId", user.TmpUserId);
                webHeaderCollection.Add("zjZjxxId", user.ZjjgId);
                webHeaderCollection.Add("pcenterpriseversion", "v" + Device.Instance.CszsVersion);
                webHeaderCollection.Add("browserVersion", "v" + Device.Instance.BrowserVersion);
                webHeaderCollection.Add("ngFilter", "ngfilter");
                wb.Headers = webHeaderCollection;
                wb.Encoding = Encoding.UTF8;
                int httpStatusCode = (int)HttpStatusCode.OK;
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                byte[] retBytes = wb.DownloadData(url);
                var retData = Encoding.UTF8.GetString(retBytes);
                return new Models.BaseResult { Code = httpStatusCode, Data = retData };
            }
            catch (WebException webEx)
            {
                try
                {
                    //Sap返回异常会走到这里
                    HttpWebResponse errRep = webEx.Response as HttpWebResponse;
                    if (errRep == null)
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                        return null;
                    }
                    var retData = new StreamReader(errRep.GetResponseStream(), Encoding.UTF8).ReadToEnd();

                    if (errRep.StatusCode.ToString().IsEmpty())
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                        return null;
                    }
                    int httpStatusCode = (int)errRep.StatusCode;
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message + retData);
                    return new Models.BaseResult { Code = httpStatusCode, Data = retData };
                }
                catch (Exception)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Sap请求(" + url + ")异常：" + webEx.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// GET counterpart of CspRePost: one re-login and retry on a token error, always with the
        /// default timeout of CspSapGet.
        /// </summary>
        public static Models.BaseResult CspReGet(SapUser user, string url)
        {
            var res = CspSapGet(user, url);
            if (res == null) return null;
            if (res.Code == (int)HttpStatusCode.OK)
            {
                return res;
            }
            //token无效时重新登录后再请求一次
            if (!CspIsTokenUnInvalid(res.Data.ToString()))
            {
                if (Login(user, SapAPI.CspBaseUrl))
                    res = CspSapGet(user, url);
            }
            return res;
        }

        /// <summary>
        /// Sap中台转财税云风格
        /// </summary>
        public static string CspToObnelix(Models.BaseResult res)
        {
            // Turns every BaseResult into one envelope shape, so that callers can always parse
            // success, message and data.
            try
            {
                // A null result means no response was received and is reported as success false
                // with empty data.
                if (res == null)
                    return JsonConvert.SerializeObject(new { success = false, message = "Satp请求异常", data = "" });

                if (res.Code == (int)HttpStatusCode.OK)
                {
                    Object o;
                    try
                    {
                        // A body that is not JSON throws and is passed on as the raw string. A
                        // body {"x":1} becomes data {"x":1}, and a body abc becomes data "abc".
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
                    // An error status with an empty body returns an empty string, not an envelope;
                    // WriteLogToServer tests for exactly that.
                    if (res.Data == null || res.Data.ToString().IsEmpty())
                        return "";

                    var job = JObject.Parse(res.Data.ToString());
                    // The server's message is copied, and its errCode is placed in the data field.
                    // A body that is not a JSON object throws into the catch below.
                    return JsonConvert.SerializeObject(new { success = false, message = job["message"]?.ToString(), data = job["errCode"]?.ToString() });
                }
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "sap接口转化异常：" + e.Message + e.StackTrace);
                // The exception text and stack trace are returned in message as well as being
                // logged.
                return JsonConvert.SerializeObject(new { success = false, message = "Sap转化异常 ：" + e.Message + e.StackTrace, data = "" });
            }
        }

        /// <summary>
        /// 判断token是否有效
        /// 无效返回false 其他返回true  
        /// </summary>
        private static bool CspIsTokenUnInvalid(string json)
        {
            // Returns false, meaning a re-login should be tried, for errCode 4010002, 4010003,
            // 4010004 and 4001002. The same holds for 4010001 unless its message contains either
            // of the two outdated-version texts. Any other code, or none, returns true.
            var r = JsonConvert.DeserializeObject<ResponseBase>(json);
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
            // The input is encoded with Encoding.Default, so the hash of non-ASCII text depends on
            // the machine's code page. Each of the 16 hash bytes becomes two lowercase hex digits,
            // giving 32 characters.
            StringBuilder sBuilder = new StringBuilder();
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));
                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("x2"));
                }
            }
            return sBuilder.ToString();
        }

        //--------------------------------------------------------------------------------        
        public static string GetEnvironmentFromLocal()
        {
            // 读取环境配置文件的内容，得到环境字符串。
            string environmentString = "";            
            // Cutting at the last separator keeps the exe's folder, so C:\A\Browser\x.exe leads to
            // C:\A\Browser\RunEnvironment.ini.
            string currentExePath = ProcessUtil.GetCurExePath();
            // Browser文件夹路径            
            currentExePath = currentExePath.Substring(0, currentExePath.LastIndexOf(Path.DirectorySeparatorChar));
            string filepath = Path.Combine(currentExePath, "RunEnvironment.ini");
            try
            {
                if (File.Exists(filepath))
                {
                    // Trimmed so that a trailing newline in the file does not spoil the name match
                    // in ToCspAPIUrl.
                    environmentString = File.ReadAllText(filepath).Trim();
                }
            }
            catch (Exception e)
            {
                // A read failure is logged and leaves the empty string, which ToCspAPIUrl maps to
                // an empty base address.
                LogManager.WriteLogEx(LOGLEVEL.INFO, "获取环境配置异常=>" + e.Message + e.StackTrace);
            }
            return environmentString;
        }

        /// <summary>
        /// Maps an environment name to a base address without a trailing slash. The result is empty
        /// for empty or unknown input.
        /// </summary>
        public static string ToCspAPIUrl(string environmentString)
        {
            string url = string.Empty;
            if (environmentString.IsEmpty()) return url;
            // 环境串本身是地址（http:// 或 https:// 开头，如本机的服务端替身）时直接使用
            if (environmentString.Trim().StartsWith("http://") || environmentString.Trim().StartsWith("https://")) return environmentString.Trim().TrimEnd('/');
            // The prefix test above is case-sensitive and strips trailing slashes from a direct
            // address. Names here match regardless of case through ToUpper but are not trimmed, so
            // prod matches PROD while the same name with a leading space matches nothing.
            switch (environmentString.ToUpper())
            {
                case "DEV":
                    url = "https://cspdev.platform.example";
                    break;
                case "TEST":
                    url = "https://csptest.platform.example";
                    break;
                case "TESTB":
                    url = "https://csptestb.platform.example";
                    break;
                case "TESTC":
                    url = "https://csptestc.platform.example";
                    break;
                case "PRE":
                    url = "https://csppre.platform.example";
                    break;
                case "PROD":
                    url = "https://csp.platform.example";
                    break;
                // DEMO maps to the same address as PROD.
                case "DEMO":
                    url = "https://csp.platform.example";
                    break;
                case "SIM":
                    url = "https://cspsim.platform.example";
                    break;
            }
            return url;
        }
        /// <summary>
        /// Only the static constructor assigns it; WriteLogToServer, CspRePost and CspReGet read
        /// it.
        /// </summary>
        private static string CspBaseUrl;
    }
}
