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
            var url = ChinaPortBaseUrl + "/eport/declaration/query";
            JObject jo;
            try
            {
                var wc = new WebClientHeir(30000);
                wc.Encoding = Encoding.UTF8;
                wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                jo = JObject.Parse(wc.UploadString(url, JsonConvert.SerializeObject(model)));
            }
            catch (WebException webEx)
            {
                var retData = "";
                if (webEx.Response is HttpWebResponse errRep)
                {
                    retData = new StreamReader(errRep.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                }
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "电子口岸请求(" + url + ")异常：" + webEx.Message + retData);
                return BaseResult.ErrorResult(CustomError.ThirdParty_ResultError.Code, retData.IsEmpty() ? webEx.Message : JObject.Parse(retData)["message"].ToStr());
            }
            LogManager.WriteLogEx(LOGLEVEL.INFO, $"加载报关单：{model.nsrsbh}，{(jo["data"] as JArray)?.Count}份");
            return BaseResult.SuccessResult(jo["data"]);
        }
    }
}
