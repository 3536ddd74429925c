using Browser.Models.Models;
using Browser.Services.Models;
using Browser.Utils.Extensions;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Browser.Services.Services
{
    /// <summary>
    /// 发票抵扣勾选平台：企业档案信息接入（登录）后，用平台token查询申报信息、勾选发票、抵扣统计
    /// </summary>
    public class FpdkgxService
    {
        /// <summary>
        /// 勾选平台地址：程序目录下 Browser.ini 的 [Api] FpdkgxApiUrl
        /// </summary>
        public static string FpdkgxBaseUrl { get; set; } = Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini").GetStringValue("Api", "FpdkgxApiUrl", "https://fpdk.tax.example");

        /// <summary>
        /// 当前勾选平台的token
        /// </summary>
        private static string currentToken;

        /// <summary>
        /// 平台的错误码对应的返回结果
        /// </summary>
        private static readonly Dictionary<string, BaseResult> GxErrors = new Dictionary<string, BaseResult>
        {
            ["NO_DATA"] = CustomError.GX_NoData,
            ["NO_FP"] = CustomError.Gx__NoFindFp,
            ["YGXTJ"] = CustomError.GX_YGXTJ,
            ["ALREADY_TJ"] = CustomError.GX_Already_TjOrQr,
            ["ALREADY_CX"] = CustomError.GX_Already_CX,
            ["NO_TJSJ"] = CustomError.GX_Notjsjstr,
            ["UN_TJSQ"] = CustomError.GX_UnTjSq,
            ["NO_SET_PWD"] = CustomError.GX_NoSetPwd,
            ["PWD_ERROR"] = CustomError.GX_PwdError,
        };

        /// <summary>
        /// 企业档案信息接入：登录勾选平台，返回企业档案
        /// </summary>
        public string Nsrcx(FpdkUserInfo userInfo)
        {
            var jo = Post("/fpdkgx/login", userInfo, null);
            var result = ToResult(jo);
            if (result.Code == 0)
            {
                currentToken = jo["data"]["token"].ToStr();
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// 确认勾选查询（taskType：SBXX 申报信息）
        /// </summary>
        public BaseResult Qrgycx(RPATaskRequest request) => ToResult(Post("/fpdkgx/qrgycx", request, currentToken));

        /// <summary>
        /// 勾选发票查询
        /// </summary>
        public BaseResult Fptb(RPAFPTBRequest request) => ToResult(Post("/fpdkgx/fpcx", request, currentToken));

        /// <summary>
        /// 抵扣勾选/撤销勾选
        /// </summary>
        public BaseResult ConfirmSubFp(RPAFPRZRequest request) => ToResult(Post("/fpdkgx/gxrz", request, currentToken));

        /// <summary>
        /// 抵扣统计查询（统计、确认状态）
        /// </summary>
        public BaseResult FpDktjQuery(RPATaskRequest request) => ToResult(Post("/fpdkgx/dktj/query", request, currentToken));

        /// <summary>
        /// 申请统计
        /// </summary>
        public BaseResult FpSqtj(RPATJSQResult request) => ToResult(Post("/fpdkgx/dktj/sqtj", request, currentToken));

        /// <summary>
        /// 撤销统计
        /// </summary>
        public BaseResult FpTjqx(RPATJSQResult request) => ToResult(Post("/fpdkgx/dktj/tjqx", request, currentToken));

        /// <summary>
        /// 统计确认
        /// </summary>
        public BaseResult FpTjqr(RPATJqrRequest request) => ToResult(Post("/fpdkgx/dktj/tjqr", request, currentToken));

        /// <summary>
        /// 当前勾选平台的token
        /// </summary>
        public BaseResult FpDKCurrentToken(bool isPost)
        {
            if (currentToken.IsEmpty())
            {
                return BaseResult.ErrorResult(CustomError.GX_RequestError.Code, "未登录勾选平台");
            }
            return BaseResult.SuccessResult(currentToken);
        }

        /// <summary>
        /// 单票查询：isJx 为 true 查进项（本企业为购方），否则查销项
        /// </summary>
        public BaseResult DpQuery(DpcxQueryModel model, bool isJx) => ToResult(Post("/fpdkgx/dpcx", new { model?.fpdm, model?.fphm, isJx }, currentToken));

        /// <summary>
        /// 勾选平台请求（JSON POST，请求头带token），应答为 {success,message,data,errCode}；请求失败返回null
        /// </summary>
        internal static JObject Post(string path, object body, string token)
        {
            var wc = new WebClientHeir(30000);
            if (!token.IsEmpty())
            {
                wc.Headers["token"] = token;
            }
            return wc.RequestJson(FpdkgxBaseUrl + path, body, "勾选平台请求");
        }

        internal static bool Success(JObject jo) => jo?["success"]?.Type == JTokenType.Boolean && jo["success"].ToObject<bool>();

        /// <summary>
        /// 平台应答转为返回结果：平台的错误码按勾选的错误返回，其他错误为请求失败（附平台的说明）
        /// </summary>
        private static BaseResult ToResult(JObject jo)
        {
            if (Success(jo))
            {
                return BaseResult.SuccessResult(jo["data"], jo["message"].ToStr());
            }
            if (jo == null)
            {
                return CustomError.GX_RequestError;
            }
            if (GxErrors.TryGetValue(jo["errCode"].ToStr(), out var error))
            {
                return BaseResult.ErrorResult(error.Code, error.Msg, jo["message"].ToStr());
            }
            return BaseResult.ErrorResult(CustomError.GX_RequestError.Code, jo["message"].ToStr(CustomError.GX_RequestError.Msg));
        }
    }
}
