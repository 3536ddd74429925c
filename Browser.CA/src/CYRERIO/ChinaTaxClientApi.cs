/*
 * Wraps a local HTTPS service on the loopback address that handles tax security certificates. Each
 * API method builds form fields and posts them through HttpPost to a path under ClientBaseUrl. It
 * then deserializes the JSON reply into a result type that carries code and msg. On every call,
 * HttpPost installs CheckValidationResult as the process-wide certificate check, which lets the
 * loopback service's certificate through even when validation reports errors.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Browser.CYRERIO
{
    public class ChinaTaxClientApi
    {
        #region HttpPost 请求发送和数据接收
        public string Apiversion = "1.0";
        /// <summary>
        /// 本机税务安全证书应用客户端的地址
        /// </summary>
        public static string ClientBaseUrl = "https://127.0.0.1:28000";
        /// <summary>
        /// Posts the collection as a URL-encoded form and decodes the reply as UTF-8. Any
        /// exception, such as a refused connection or a TLS failure, is swallowed and yields an
        /// empty string, which callers pass straight to JsonConvert.
        /// </summary>
        public string HttpPost(string url, NameValueCollection collection)
        {
            try
            {
                // ServicePointManager settings are global, so this callback and the protocol list
                // below apply to every request the process makes after the first call, not just to
                // this one.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                WebClient webClient = new WebClient
                {
                    Encoding = Encoding.UTF8
                };
                byte[] bytes = webClient.UploadValues(url, collection);

                // Every successful call waits 200 ms before returning.
                Thread.Sleep(200);
                return Encoding.UTF8.GetString(bytes);
            }
            catch (System.Exception)
            {
                return "";
            }

        }

        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
                return true;
            HttpWebRequest request = sender as HttpWebRequest;
            return request != null && request.RequestUri != null && request.RequestUri.IsLoopback;
        }

        #endregion
        #region 台式机协议的接口 例如国密免驱，需要本机接口调用

        public ChinaTaxApiVersion getVersionApi()
        {
            string url = ClientBaseUrl + "/api/getVersion";

            NameValueCollection collection = new NameValueCollection
            {
                { "crosFlag", "0" }
            };

            return JsonConvert.DeserializeObject<ChinaTaxApiVersion>(HttpPost(url, collection));
        }

        public ChinaTaxApiBaseResult verifyPinApi(string certPass, int container)
        {
            string url = ClientBaseUrl + "/api/verifyPin";
            //根据证书类型做兼容
            NameValueCollection collection;
            // Any nonzero container selects provider type 2050 with the fixed SM2 container path;
            // 0 sends provider type 1 with no container field.
            if (container != 0)
            {
                collection = new NameValueCollection
                    {
                        { "password", certPass },
                        { "dwProvType","2050" },
                        { "strContainer","//SM2/SM2CONTAINER0002" }
                    };
            }
            else
            {
                collection = new NameValueCollection
                    {
                        { "password", certPass },
                        { "dwProvType","1" }
                    };
            }

            return JsonConvert.DeserializeObject<ChinaTaxApiBaseResult>(HttpPost(url, collection));
        }
        #endregion


        /// <summary>
        /// 会跳出 UI 框，在安全助手处理
        /// </summary>
        /// <param name="container">证书类型 1：一代卡 0：国密</param>
        /// <param name="certInfoNo">certInfoNo值范围：1:读取证书颁发者, 71:读取证书主题备用名称，根据 需求得知</param>
        /// <returns></returns>
        public CertInfo readCertInfoApi(int container = 1, int certInfoNo = 71)
        {
            string url = ClientBaseUrl + "/api/readCertInfo";

            NameValueCollection collection;
            // Same branching as verifyPinApi. With the defaults, container 1 takes the 2050 branch
            // with the SM2 container, and certInfoNo 71 is sent as the text "71".
            if (container != 0)
            {
                collection = new NameValueCollection
                    {
                        { "certInfoNo", certInfoNo.ToString() },
                        { "dwProvType","2050" },
                        { "strContainer","//SM2/SM2CONTAINER0002" }
                    };
            }
            else
            {
                collection = new NameValueCollection
                    {
                        { "certInfoNo", certInfoNo.ToString() },
                        { "dwProvType","1" }
                    };
            }

            return JsonConvert.DeserializeObject<CertInfo>(HttpPost(url, collection));
        }
    }
}
