using Browser.Utils.Extensions;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Browser.OpenApi
{
    /// <summary>
    /// 开放平台（OPEN）接口
    /// </summary>
    public static class OpenApiManager
    {
        /// <summary>
        /// 开放平台地址：程序目录下 Browser.ini 的 [Api] OpenApiUrl，未配置时为正式地址
        /// </summary>
        public static string OpenBaseUrl { get; set; } = Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini").GetStringValue("Api", "OpenApiUrl", "https://open.platform.example");

        /// <summary>
        /// 应用的全部配置
        /// </summary>
        public static JToken[] FindAllConfigByAppId(string appId)
        {
            var jo = OpenCall("/open/api/config/findAllByAppId?appId=" + Esc(appId));
            return Success(jo) ? jo["data"].ToArray() : null;
        }

        /// <summary>
        /// 查询电子税务局cookie，没有返回null
        /// </summary>
        public static JToken FindDzswjCookies(string uniqueNo)
        {
            var jo = OpenCall("/open/api/dzswj/cookie/find?uniqueNo=" + Esc(uniqueNo));
            return Success(jo) ? jo["data"] : null;
        }

        /// <summary>
        /// 保存电子税务局cookie，保存days天
        /// </summary>
        public static bool SaveDzswjCookies(string uniqueNo, string cookies, string areaCode, string xhzt, int days)
        {
            return Success(OpenCall("/open/api/dzswj/cookie/save", new { uniqueNo, cookies, areaCode, xhzt, days }));
        }

        public static BaseResult CheckSmsLogin(string phone, string area = "", string appType = "")
        {
            return ToResult(OpenCall("/open/api/sms/checkLogin", new { phone, area, appType }));
        }

        public static BaseResult GetSjVcode(string phone, string searchTime, string area = "", string appType = "")
        {
            return ToResult(OpenCall("/open/api/sms/getVcode", new { phone, searchTime, area, appType }));
        }

        /// <summary>
        /// 一键登录-取cookie
        /// </summary>
        public static BaseResult OnekeyCertLogin(string reqid, string nsrsbh, string mobile, string password, string dqbm, string qhnsrsbh,
            string jump_url_type, string step_name = null, string related_type = null, string reloginflag = null, string get_jump_url = null, string relatedTypeChange = null)
        {
            return ToResult(OpenCall("/open/api/login/onekeyCertLogin", new { reqid, nsrsbh, mobile, password, dqbm, qhnsrsbh, jump_url_type, step_name, related_type, reloginflag, get_jump_url, relatedTypeChange }));
        }

        /// <summary>
        /// 删除办税员与公司对应的cookie缓存
        /// </summary>
        public static BaseResult DeleteShareCookie(string reqid, string nsrsbh, string mobile)
        {
            return ToResult(OpenCall("/open/api/login/deleteShareCookie", new { reqid, nsrsbh, mobile }));
        }

        /// <summary>
        /// 尝试一键登录(吉林专用）
        /// </summary>
        public static BaseResult TryQuickLogin(string reqid, string nsrsbh, string mobile, string password, string dqbm, string sms_code = null, string related_type = null, string cookie_type = "0")
        {
            return ToResult(OpenCall("/open/api/login/tryQuickLogin", new { reqid, nsrsbh, mobile, password, dqbm, sms_code, related_type, cookie_type }));
        }

        /// <summary>
        /// 一键登录(吉林专用）
        /// </summary>
        public static BaseResult QuickLogin(string reqid, string nsrsbh, string mobile, string password, string dqbm, string sms_code = null, string related_type = null, string cookie_type = "0")
        {
            return ToResult(OpenCall("/open/api/login/quickLogin", new { reqid, nsrsbh, mobile, password, dqbm, sms_code, related_type, cookie_type }));
        }

        /// <summary>
        /// 开放平台请求（GET 或 JSON POST），应答为 {success,message,data}
        /// </summary>
        private static JObject OpenCall(string path, object body = null)
        {
            return new WebClientHeir(30000).RequestJson(OpenBaseUrl + path, body, "开放平台请求");
        }

        private static bool Success(JObject jo) => jo?["success"]?.Type == JTokenType.Boolean && jo["success"].ToObject<bool>();

        private static BaseResult ToResult(JObject jo)
        {
            if (Success(jo))
            {
                return BaseResult.SuccessResult(jo["data"], jo["message"]?.ToStr());
            }
            return BaseResult.ErrorResult(CustomError.SAPAPI_Fail.Code, jo?["message"]?.ToStr() ?? CustomError.SAPAPI_Fail.Msg, jo?["data"]);
        }

        private static string Esc(string s) => Uri.EscapeDataString(s ?? "");
    }
}
