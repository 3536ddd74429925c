using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Browser.Models.Models
{
    /// <summary>
    /// 登录任务的请求（社保、公积金、工商年报）：原样作为任务参数交给财税浏览器
    /// </summary>
    public class LoginModel
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }

    /// <summary>
    /// 电子税务局登录任务的请求：原样作为任务参数交给财税浏览器
    /// </summary>
    public class FpdkLoginModel
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public string Khxxid { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
