using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Browser.Models.Models
{
    /// <summary>
    /// 全电开票RPA的请求（/Tax/PushQdkpData）：原样序列化后交给财税浏览器
    /// </summary>
    public class RPAQdkpRequest
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
