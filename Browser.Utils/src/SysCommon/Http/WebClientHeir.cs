using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Browser.Utils.SysCommon.Http
{
    /// <summary>
    /// 可设置超时时间的 WebClient
    /// </summary>
    public class WebClientHeir : WebClient
    {
        /// <summary>
        /// 超时毫秒数，0 或负数用默认超时
        /// </summary>
        public int Timeout { get; set; }

        public WebClientHeir(int timeout)
        {
            Timeout = timeout;
        }

        /// <summary>
        /// JSON 请求：body 为空时 GET，否则 POST JSON。应答（HTTP 出错时为错误应答体）解析为 JObject，无法解析时为 null
        /// </summary>
        /// <param name="logName">日志里的请求名称</param>
        public JObject RequestJson(string url, object body, string logName)
        {
            Encoding = Encoding.UTF8;
            Headers[HttpRequestHeader.ContentType] = "application/json";
            string retData = "";
            try
            {
                retData = body == null ? DownloadString(url) : UploadString(url, JsonConvert.SerializeObject(body));
            }
            catch (WebException webEx)
            {
                if (webEx.Response is HttpWebResponse errRep)
                {
                    retData = new StreamReader(errRep.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                }
                LogManager.WriteLogEx(LOGLEVEL.ERROR, logName + "(" + url + ")异常：" + webEx.Message + retData);
            }
            try
            {
                return retData.IsEmpty() ? null : JObject.Parse(retData);
            }
            catch
            {
                return null;
            }
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (Timeout > 0)
            {
                request.Timeout = Timeout;
            }
            return request;
        }
    }
}
