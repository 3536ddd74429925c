using System;
using System.Net;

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
