/*
 * Client for an HTTP JSON gateway whose address comes from Browser.ini beside the executable, or
 * from a constructor argument. Each public method builds an anonymous object from the account zh,
 * sometimes pwd, and the caller's values, then posts it to a fixed path through UploadString.
 * UploadString turns the gateway's code/message/result reply into a BaseResult, with code 1000 as
 * the only success. Any exception on the way becomes error -999.
 */
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Http;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Text;

namespace Browser.ApiMedium
{
    /// <summary>
    /// 即梦对外平台接口
    /// </summary>
    public class JimengEnterpriseApi
    {
        /// <summary>
        /// Read from the Api section under key JimengApiUrl, with the third argument as the
        /// fallback. Endpoint paths are appended directly and start with "/", so the value needs no
        /// trailing slash.
        /// </summary>
        private readonly string BaseUrl = System.IO.Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini").GetStringValue("Api", "JimengApiUrl", "http://jimeng-gateway.example:19500");

        private readonly string zh;
        private readonly string pwd;

        public JimengEnterpriseApi(string baseUrl = null)
        {
            // The account and password are fixed at construction and sent with the requests; this
            // constructor takes them from the shared String4Binary table.
            zh = TechnologyLibrary.GlobalMembers.String4Binary[17];
            pwd = TechnologyLibrary.GlobalMembers.String4Binary[18];
            // The field initializer has already run, so a non-blank baseUrl replaces the ini
            // value, while null or whitespace keeps it.
            if (!string.IsNullOrWhiteSpace(baseUrl))
            {
                BaseUrl = baseUrl;
            }
        }

        /// <summary>
        /// This overload keeps the ini or default BaseUrl and offers no way to override it.
        /// </summary>
        public JimengEnterpriseApi(string _zh, string _pwd)
        {
            zh = _zh;
            pwd = _pwd;
        }

        #region 税局接口

        /// <summary>
        /// 添加速签纳税人识别号
        /// </summary>
        /// <returns></returns>
        public BaseResult AddSqNsrsbh(string nsrsbh)
        {
            var url = "/sq/add_sq_nsrsbh";
            // Only the two /sq calls send pwd; the login calls send zh alone, along with the
            // taxpayer's own credentials.
            return UploadString(url, new { zh, pwd, nsrsbh });
        }

        /// <summary>
        /// 检查税局速签时当前纳税人识别号是否存在
        /// </summary>
        /// <param name="nsrsbh"></param>
        /// <returns></returns>
        public BaseResult CheckSqNsrsbh(string nsrsbh)
        {
            var url = "/sq/check_sq_nsrsbh";
            return UploadString(url, new { zh, pwd, nsrsbh });
        }

        /// <summary>
        /// 无短信登录
        /// </summary>
        /// <param name="province">省</param>
        /// <param name="nsrsbh"></param>
        /// <param name="username">办税人员</param>
        /// <param name="password">办税员</param>
        /// <param name="sjhm">办税人员电话号码</param>
        /// <param name="sflx">税费种类， 对应的值填入[’10‘|’20‘|’11‘]区分，默认为‘10’</param>
        /// <returns></returns>
        public BaseResult NoSmsLogin(string province, string nsrsbh, string username, string password, string sjhm, string sflx = null)
        {
            var url = "/login/no_sms_login";
            // Anonymous-object property names become the JSON keys, so renaming a parameter
            // changes the request field; an omitted sflx is serialized as null rather than
            // dropped.
            return UploadString(url, new { zh, province, nsrsbh, username, password, sjhm, sflx });
        }

        /// <summary>
        /// 发送登录短信
        /// </summary>
        /// <returns></returns>
        public BaseResult SmsSend(string province, string nsrsbh, string username, string password, string sjhm, string sflx = null)
        {
            var url = "/login/sms_send";
            return UploadString(url, new { zh, province, nsrsbh, username, password, sjhm, sflx });
        }

        /// <summary>
        /// 可获取登录短信
        /// </summary>
        /// <param name="province"></param>
        /// <param name="nsrsbh"></param>
        /// <param name="username"></param>
        /// <param name="smsCode"></param>
        /// <param name="sflx"></param>
        /// <returns></returns>
        public BaseResult SmsRecv(string province, string nsrsbh, string username, string smsCode, string sflx = null)
        {
            var url = "/login/sms_recv";
            return UploadString(url, new { zh, province, nsrsbh, username, smsCode, sflx });
        }

        /// <summary>
        /// 获取代理登录短信
        /// </summary>
        /// <param name="province"></param>
        /// <param name="main_nsrsbh"></param>
        /// <param name="login_nsrsbh"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="sjhm"></param>
        /// <returns></returns> 
        public BaseResult DailiLoginSmsSend(string province, string main_nsrsbh, string login_nsrsbh, string username, string password, string sjhm)
        {
            var url = "/login/daili_login_sendsms";
            return UploadString(url, new { zh, province, main_nsrsbh, login_nsrsbh, username, password, sjhm });
        }

        /// <summary>
        /// 代理登录获取短信
        /// </summary>
        /// <param name="province"></param>
        /// <param name="main_nsrsbh"></param>
        /// <param name="login_nsrsbh"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="sjhm"></param>
        /// <param name="smsCode"></param>
        /// <returns></returns>
        public BaseResult DailiLoginRecvsms(string province, string main_nsrsbh, string login_nsrsbh, string username, string password, string sjhm, string smsCode)
        {
            var url = "/login/daili_login_recvsms";
            return UploadString(url, new { zh, province, main_nsrsbh, login_nsrsbh, username, password, sjhm, smsCode });
        }

        /// <summary>
        /// 跳转电子税务局
        /// </summary>
        /// <param name="province"></param>
        /// <param name="nsrsbh"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public BaseResult GotoEtax(string province, string nsrsbh, string username, int cklx = -1, string localStorageFlag = "Y")
        {
            var url = "/login/goto_etax";
            // cklx (default -1) and localStorageFlag (default "Y") are sent on every call.
            return UploadString(url, new { zh, province, nsrsbh, username, cklx, localStorageFlag });
        }

        #endregion

        private BaseResult UploadString(string url, object data)
        {
            try
            {
                // A new client is created per call with 30000 passed to WebClientHeir, and the
                // body goes out as UTF-8 JSON through UploadString's default POST.
                var webClient = new WebClientHeir(30000);
                webClient.Encoding = Encoding.UTF8;
                webClient.Headers.Add("Content-Type", "application/json");
                // A non-JSON body, a missing code field or a non-numeric code throws here or below
                // and ends in the -999 result.
                var result = JObject.Parse(webClient.UploadString(BaseUrl + url, Newtonsoft.Json.JsonConvert.SerializeObject(data)));
                if (result["log_uuid"] != null)
                {
                    LogManager.Error($"JIMENG请求已响应：{result["log_uuid"]}");
                }

                // Only code "1000" counts as success; Data is the result token, or null when the
                // reply has none.
                if (result["code"].ToString() == "1000")
                {
                    if (result["result"] != null)
                    {
                        return BaseResult.SuccessResult(result["result"], result["message"]?.ToString());
                    }

                    return BaseResult.SuccessResult(null, result["message"]?.ToString());
                }
                else if (result["code"].ToString().StartsWith("1"))
                {
                    LogManager.Error(result["message"]?.ToString());
                }

                // Any code other than 1000 reaches this point: for example "1002" was logged above
                // and "2001" was not, and both return their parsed number as the error code.
                var _tempResult = BaseResult.ErrorResult(int.Parse(result["code"].ToString()), result["message"]?.ToString(), null);
                // Details come from the separate msg field, while the message text comes from
                // message.
                _tempResult.Details = result["msg"]?.ToString();
                return _tempResult;
            }
            catch (Exception ex)
            {
                // Network failures, timeouts and parse errors all collapse to -999 with the
                // exception text, so callers cannot tell them apart by code.
                return BaseResult.ErrorResult(-999, ex.Message);
            }
        }

    }
}
