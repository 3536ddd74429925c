using Browser.Robot.BusinessModules.Models;
using Browser.Utils.Extensions;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Text;

namespace Browser.Robot.BusinessModules
{
    /// <summary>
    /// 报关单业务：从中国电子口岸加载企业的出口报关单
    /// </summary>
    public class CustomsDeclarationBusiness
    {
        /// <summary>
        /// 中国电子口岸地址：程序目录下 Browser.ini 的 [Api] ChinaPortApiUrl
        /// </summary>
        public static string ChinaPortBaseUrl { get; set; } = Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini").GetStringValue("Api", "ChinaPortApiUrl", "https://eport.example");

        /// <summary>
        /// 加载出口日期在范围内的报关单
        /// </summary>
        public BaseResult LoadCustomsDeclaration(CustomsDeclarationModel model)
        {
            if (model == null || model.nsrsbh.IsEmpty() || model.startDate.IsEmpty() || model.endDate.IsEmpty())
            {
                return BaseResult.ErrorResult(CustomError.MissingParameter.Code, "nsrsbh、startDate、endDate不能为空");
            }
            var jo = new WebClientHeir(30000).RequestJson(ChinaPortBaseUrl + "/eport/declaration/query", model, "电子口岸请求");
            if (jo?["success"]?.Type != JTokenType.Boolean || !jo["success"].ToObject<bool>())
            {
                return BaseResult.ErrorResult(CustomError.ThirdParty_ResultError.Code, jo?["message"]?.ToStr() ?? CustomError.ThirdParty_ResultError.Msg);
            }
            LogManager.WriteLogEx(LOGLEVEL.INFO, $"加载报关单：{model.nsrsbh}，{(jo["data"] as JArray)?.Count}份");
            return BaseResult.SuccessResult(jo["data"]);
        }
    }
}
